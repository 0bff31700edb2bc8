using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Threading;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The DNP3 parameters of dictionary variables, kept in the ISaGRAF Param table under each
    /// symbol's Hook, through the symbols of a workbench database loaded as the program loads it.
    /// </summary>
    public class DictionaryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dictionary-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("Tests");
        private readonly CommandQueue _queue;
        private readonly IsaGrafDataSet _dataSet;

        public DictionaryTests()
        {
            Directory.CreateDirectory(_folder);
            _queue = new CommandQueue(new SingleThreadDispatcher(_logger, "DictionaryTests"), new NullChangeListener<ICommandQueue>(), _logger);
            var isaSys = new IsaGrafSystem(new IsaGrafTests.TestProject {ProjectPath = _folder}, "RTU1", "RTU1", "ISaGRAF_Project", new IsaGrafTests.TestWhitelist());
            IsaGrafTests.MakeProjectDatabase(isaSys.DBConnectionPath,
                "INSERT INTO [Symbols] ([RefSymbols], [Name], [RefVarInstance], [RefResourcePOU], [RefScope], [RefDefType], [RefGroup], [Order]) VALUES (7, 'DNPAI5', 1, 1, 1, 56, 3, 1)",
                "INSERT INTO [Symbols] ([RefSymbols], [Name], [RefVarInstance], [RefResourcePOU], [RefScope], [RefDefType], [RefGroup], [Order]) VALUES (8, 'DNPBO3', 1, 1, 1, 55, 1, 2)");
            _dataSet = new IsaGrafDataSet(new IsaGrafTests.TestWhitelist(), new NullRtuLoader(), _queue, new NullListener(), _logger);
            _dataSet.IsaSystem = isaSys;
            _dataSet.Load(new NullCompletedListener<IIsaGrafDataSet>(), "Load test project").Wait();
        }

        public void Dispose()
        {
            _queue.Close();
            Directory.Delete(_folder, true);
        }

        private class NullListener : IListener<LoadState>
        {
            public void OnChange(LoadState state)
            {
            }
        }

        private class ChangeCounter : IChangeListener<DnpSymbolParams>
        {
            public int Count;

            public void OnChange(DnpSymbolParams state)
            {
                Count++;
            }
        }

        private ToolboxSymbol Symbol(string name)
        {
            // Built over the data set's own row, as the dictionary builds its symbols.
            return new ToolboxSymbol(null, _dataSet, _dataSet.Symbols.Find("Name", name), _logger);
        }

        [Fact]
        public void AnalogInputParameters_SavedThroughTheSymbol_AreReadBackByANewSymbolOverTheSameRow()
        {
            var dnp = Symbol("DNPAI5").DnpParams;
            dnp.Class.Value = 2;
            dnp.StaticVariation = 3;
            dnp.EventVariation.Value = 3;
            dnp.Slot = 4;
            dnp.Card = 0;
            dnp.Channel = 1;
            dnp.Offset = 2;
            dnp.DeadbandPercent.Value = 5;
            dnp.HighLimitPercent.Value = 80;
            dnp.LowLimitPercent.Value = 10;
            dnp.HourlyArchiving = true;
            dnp.Save();

            var symbol = Symbol("DNPAI5");
            var readBack = symbol.DnpParams;

            Assert.NotEqual(0, symbol.Hook);
            Assert.Equal("2,3,3,5,80,10,4:1:2,56,0,1,0,0,0,0", (string) _dataSet.IsaParams.Find(symbol.Hook)["Val"]);
            Assert.Equal(2, readBack.Class.Value);
            Assert.Equal(3, readBack.StaticVariation);
            Assert.Equal(4, readBack.SlotCard);
            Assert.Equal(1, readBack.Channel);
            Assert.Equal(2, readBack.Offset);
            Assert.True(readBack.HourlyArchiving);
            // An unmapped range is 0 to 32767, so 80 % is 26213.6.
            Assert.Equal(26213.6m, readBack.HighLimitNumeric.Value);
        }

        [Fact]
        public void FileParamString_GivesTheLimitsAsWholeAbsoluteValues()
        {
            var dnp = Symbol("DNPAI5").DnpParams;
            dnp.ParamString = "2,3,3,5,80,10,4:1:2,56,0,1,0,0,0,0";

            // The protocols.txt line of the point: 5 %, 80 % and 10 % of 0..32767, rounded, and
            // the absolute-values flag set.
            Assert.Equal("2,3,3,1638,26214,3277,4:1:2,56,1,1,0,0,0,0", dnp.FileParamString);
        }

        [Fact]
        public void BinaryOutputString_InTheLastMigratorsLayout_KeepsItsMappingsAndControlActions()
        {
            var dnp = Symbol("DNPBO3").DnpParams;
            dnp.ParamString = "1,2,0,-1:-1:-1,16,55,3:4:2,-1:-1:-1";

            Assert.True(dnp.TripCloseModeEnabled);
            Assert.Equal(-1, dnp.SlotCard);
            Assert.Equal(3, dnp.SlotTrip);
            Assert.Equal(4, dnp.ChannelTrip);
            Assert.Equal(2, dnp.OffsetTrip);
            Assert.Equal(-1, dnp.SlotCardClose);
            // The default-online field follows the close mapping.
            Assert.Equal("1,2,0,-1:-1:-1,16,55,3:4:2,-1:-1:-1,0", dnp.ParamString);
        }

        // A binary output's Controls tab: the actions are the relay output block's flags, and
        // paired (trip/close) operation excludes pulse and latch and switches the mapping mode.
        [Fact]
        public void BinaryOutputActions_PairedOperationExcludesPulseAndLatch()
        {
            var symbol = Symbol("DNPBO3");
            symbol.DnpParams.ParamString = "1,2,0,-1:-1:-1,5,55,-1:-1:-1,-1:-1:-1";
            using (var control = new DictionaryDnpItemControl(null, _dataSet, symbol, null, _logger, symbol.DnpParams, null))
            {
                var panel = control.BOControls;
                Assert.Equal(5, panel.ControlActionsMask);

                panel.Controls.OfType<CheckBox>().Last().Checked = true;

                Assert.Equal(0x10, panel.ControlActionsMask);
                Assert.True(control.UpdateParamsFromControls().TripCloseModeEnabled);
                panel.Controls.OfType<CheckBox>().First().Checked = true;
                Assert.Equal(1, panel.ControlActionsMask);
            }
        }

        [Fact]
        public void ProjectDefaults_WithoutASymbol_TakeTheirDataTypeFromTheString()
        {
            var dnp = new DnpSymbolParams(null, _dataSet, "AI", 56, _logger, new ChangeCounter());

            dnp.ParamString = "1,5,5,0,100,0,-1:-1:-1,57,1,0,0,0,0,0";

            Assert.Equal(57, dnp.RefDefType);
            Assert.True(dnp.IsReal);
            Assert.Equal(new[] {5}, dnp.AvailableStaticVariations);
        }

        [Fact]
        public void ChangingAnAbsoluteLimit_MovesItsPercentageAndTellsTheListener()
        {
            var counter = new ChangeCounter();
            var dnp = new DnpSymbolParams(null, _dataSet, "AI", 56, _logger, counter);

            dnp.HighLimitNumeric.Value = 16383.5m;

            Assert.Equal(50m, dnp.HighLimitPercent.Value);
            Assert.Equal(1, counter.Count);
        }
    }
}
