using System;
using System.Collections.Generic;
using System.IO;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Synchronisation;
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
            _queue = new CommandQueue(new CommandQueueThread("DictionaryTests"), new NullChangeListener<ICommandQueue>(), _logger);
            var isaSys = new IsaGrafSystem(new TestProject {ProjectPath = _folder}, "RTU1", "RTU1", "ISaGRAF_Project", new TestWhitelist());
            MakeProjectDatabase(isaSys.DBConnectionPath);
            _dataSet = new IsaGrafDataSet(new TestWhitelist(), new NullRtuLoader(), _queue, new NullListener(), _logger);
            _dataSet.IsaSystem = isaSys;
            _dataSet.Load(new NullCompletedListener<IIsaGrafDataSet>(), "Load test project").Wait();
        }

        public void Dispose()
        {
            _queue.Close();
            Directory.Delete(_folder, true);
        }

        private class TestProject
        {
            public string ProjectPath { get; set; }
        }

        private class TestWhitelist : IFileSecurityWhitelist
        {
            public IReentrantScope GetWhitelistScope(params string[] paths)
            {
                return new ReentrantScopeProxy();
            }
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

        // The workbench tables the data set reads, with the columns it selects; [Param] and
        // [ProjectHistory] are left for the data set to create.
        private static readonly string[] Tables =
        {
            "[Symbols] ([RefSymbols] INTEGER, [Name] VARCHAR(128), [RefVarInstance] INTEGER, [RefResourcePOU] INTEGER, [RefScope] INTEGER, [SingleTextLine] VARCHAR(255), [Alias] VARCHAR(255), [RefDefType] INTEGER, [StringSize] INTEGER, [RefAttribute] INTEGER, [RefDirection] INTEGER, [RefGroup] INTEGER, [UserAddress] VARCHAR(255), [Wiring] VARCHAR(255), [IsRetain] YESNO, [Order] INTEGER, [HasDimension] YESNO, [CRCInitValueDim] INTEGER, [CRCInitValueType] INTEGER, [Hook] INTEGER, [RefLibrary] INTEGER, [InitialValue] VARCHAR(255))",
            "[Dimension] ([RefSymbols] INTEGER, [s_GUID] VARCHAR(64), [Start] INTEGER, [End] INTEGER, [Order] INTEGER)",
            "[I/O Symbols] ([RefSymbols] INTEGER, [Gaina] DOUBLE, [Gainb] DOUBLE, [Offset] DOUBLE, [RefConvFunction] INTEGER, [RefInstance] INTEGER, [Order] INTEGER, [RefDevice] INTEGER, [Gainaf] DOUBLE, [Gainbf] DOUBLE, [Offsetf] DOUBLE, [PhysicalOrder] INTEGER)",
            "[Project] ([RefProject] INTEGER, [Name] VARCHAR(255), [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [VersionNb] INTEGER, [AEServerName] VARCHAR(255), [GUID] VARCHAR(64), [IsBuildDone] YESNO, [DBVersion] VARCHAR(32), [Status] INTEGER, [SystemEventsZone] INTEGER, [AEServerNameSecondary] VARCHAR(255), [SecondaryIsEnable] YESNO, [SecondaryMode] INTEGER, [LegacyBindings] YESNO, [Password] VARCHAR(64), [ReadOnly] YESNO, [VSCStatus] VARCHAR(64), [ThirdPartyKey] VARCHAR(64))",
            "[Resources] ([RefResource] INTEGER, [RefConfiguration] INTEGER, [Name] VARCHAR(255), [Address] VARCHAR(255), [ResourceNb] INTEGER, [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [LastModifDate] INTEGER, [GenerateDebugInfo] YESNO, [NumVersionCompil] INTEGER, [Password] VARCHAR(64), [ReadOnly] YESNO, [UseProjectPassword] YESNO, [UserName] VARCHAR(64), [VSCStatus] VARCHAR(64))",
            "[Code for resource] ([RefResource] INTEGER, [RefTypeCode] INTEGER)",
            "[Resource Links] ([RefResourceLink] INTEGER, [RefStartResource] INTEGER, [RefDesResource] INTEGER, [RefNet] INTEGER, [FirstConfig] INTEGER)",
            "[Instance of ResPara] ([RefPara] INTEGER, [RefResource] INTEGER, [Value] VARCHAR(255))",
            "[Instance of ResNetPara] ([RefResource] INTEGER, [RefResNetPara] INTEGER, [Value] VARCHAR(255))",
            "[Resource properties] ([RefResource] INTEGER, [Test] INTEGER, [TrigCycles] YESNO, [CyTiming] INTEGER, [DeErrors] INTEGER, [NbStErrors] INTEGER, [ExecMode] INTEGER, [EmbedTable] INTEGER, [TypeEmbedTable] INTEGER, [EmbedSource] INTEGER, [SimulationCode] INTEGER, [SFCGain] INTEGER, [SFCOffset] INTEGER, [EmbeddedSFC] INTEGER, [ReadableImage] INTEGER, [RealImage] INTEGER, [LocExp] INTEGER, [Unlab] INTEGER, [AriOpe] INTEGER, [BooOpe] INTEGER, [BooExp] INTEGER, [GloExp] INTEGER, [VarCpy] INTEGER, [UnCod] INTEGER, [MapFile] INTEGER, [DumpPOU] INTEGER, [DumpConfiguration] INTEGER, [DumpNetwork] INTEGER, [CompileIncrementally] INTEGER, [LinkIncrementally] INTEGER, [RefDefaultNetwork] INTEGER, [CheckArray] INTEGER, [ArrStr] INTEGER, [OnLineMemory] INTEGER, [OnlineMemoryVariable] INTEGER, [MemRetain] INTEGER, [TypeEmbedSource] INTEGER)",
            "[Configurations] ([RefConfiguration] INTEGER, [RefProject] INTEGER, [Name] VARCHAR(255), [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [RefTarget] INTEGER, [Password] VARCHAR(64), [VSCStatus] VARCHAR(64), [UseBitmap] YESNO, [IsEnhanced] YESNO)",
            "[Group] ([RefGroup] INTEGER, [RefResource] INTEGER, [Name] VARCHAR(128), [SingleTextLine] VARCHAR(255))",
            "[I/O device] ([RefDevice] INTEGER, [Name] VARCHAR(128), [RefDefType] INTEGER, [RefDirection] INTEGER, [NbMinChannel] INTEGER, [NbMaxChannel] INTEGER, [IsSimple] YESNO, [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [RefTarget] INTEGER, [DriverName] VARCHAR(64), [PackageName] VARCHAR(64), [Help] VARCHAR(255))",
            "[Instance of device] ([RefInstance] INTEGER, [RefDevice] INTEGER, [RefResource] INTEGER, [Index] INTEGER, [NbOfChannels] INTEGER, [Virtual] YESNO, [Order] INTEGER)",
            "[Instance of Oem parameters] ([RefInstance] INTEGER, [RefOemParameter] INTEGER, [Value] VARCHAR(255))",
            "[POUs] ([RefPOUs] INTEGER, [Name] VARCHAR(128), [RefResource] INTEGER, [RefPOUType] INTEGER, [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [RefLanguage] INTEGER, [RefLocalization] INTEGER, [Order] INTEGER, [Encrypted] YESNO, [GenerateDebugInfo] YESNO, [GenerateSymbMon] YESNO, [Is1499] YESNO, [Password] VARCHAR(64), [UseResPassword] YESNO, [VSCStatus] VARCHAR(64), [GroupName] VARCHAR(128))",
            "[Programs] ([RefPOUs] INTEGER, [Order] INTEGER, [RefFather] INTEGER)",
            "[Function blocks] ([RefPOUs] INTEGER, [IdentifierNb] INTEGER, [Help] VARCHAR(255), [Keyword] VARCHAR(255), [InitInstance] INTEGER, [CRC] INTEGER, [StrCRC] VARCHAR(64), [Order] INTEGER, [RefFather] INTEGER, [SFCFactor] INTEGER, [SymbMonExtraBytes] INTEGER)",
            "[Functions] ([RefPOUs] INTEGER, [RefDefType] INTEGER, [IdentifierNb] INTEGER, [Help] VARCHAR(255), [Keyword] VARCHAR(255), [ConvDirection] INTEGER)",
            "[Functions and FB Parameters] ([RefParameter] INTEGER, [RefPOUs] INTEGER, [Name] VARCHAR(128), [Order] INTEGER, [RefDefType] INTEGER, [RefParDirection] INTEGER, [ShortName] VARCHAR(64), [Extend] YESNO, [NbMaxExtend] INTEGER, [SingleTextLine] VARCHAR(255), [StringSize] INTEGER, [RefParamInstance] INTEGER, [InitValue] VARCHAR(255), [RefLibrary] INTEGER)",
            "[Instance of ConnectPara] ([RefConnection] INTEGER, [RefConnectPara] INTEGER, [Value] VARCHAR(255))",
            "[Connections] ([RefConnection] INTEGER, [RefDPMNetwork] INTEGER, [RefConfiguration] INTEGER)",
            "[Definition type] ([RefDefType] INTEGER, [Name] VARCHAR(128), [RefDataType] INTEGER, [RefDefType1] INTEGER, [SingleTextLine] VARCHAR(255), [StringSize] INTEGER, [Order] INTEGER, [RefTypeAccess] INTEGER, [CRC] INTEGER, [RefLibrary] INTEGER, [StrCRC] VARCHAR(64), [zOrderOfFieldToDisplay] INTEGER)",
            "[Direction] ([SingleTextLine] VARCHAR(255), [Name] VARCHAR(64), [RefDirection] INTEGER)",
            "[Libraries] ([RefLibrary] INTEGER, [FullPath] VARCHAR(255), [Name] VARCHAR(255))",
            "[Reserved Words] ([Name] VARCHAR(64))",
            "[Scopes] ([Name] VARCHAR(64), [RefScope] INTEGER)",
            "[Attributes] ([SingleTextLine] VARCHAR(255), [Name] VARCHAR(64), [RefAttribute] INTEGER)",
        };

        private static readonly string[] Rows =
        {
            "INSERT INTO [Project] ([RefProject], [Name], [DBVersion]) VALUES (1, 'RTU1', '5.21')",
            "INSERT INTO [Configurations] ([RefConfiguration], [RefProject], [Name]) VALUES (1, 1, 'config')",
            "INSERT INTO [Connections] ([RefConnection], [RefDPMNetwork], [RefConfiguration]) VALUES (1, 1, 1)",
            "INSERT INTO [Resources] ([RefResource], [RefConfiguration], [Name], [ResourceNb]) VALUES (1, 1, 'res', 1)",
            "INSERT INTO [Group] ([RefGroup], [RefResource], [Name], [SingleTextLine]) VALUES (1, 1, 'General', 'General')",
            "INSERT INTO [Group] ([RefGroup], [RefResource], [Name], [SingleTextLine]) VALUES (2, 1, 'IEC_Variables', 'IEC Variables')",
            "INSERT INTO [Group] ([RefGroup], [RefResource], [Name], [SingleTextLine]) VALUES (3, 1, 'Analog_Inputs', 'Analog Inputs')",
            "INSERT INTO [Definition type] ([RefDefType], [Name]) VALUES (101, 'IOPOINT_B')",
            "INSERT INTO [Definition type] ([RefDefType], [Name]) VALUES (102, 'IOPOINT_D')",
            "INSERT INTO [Definition type] ([RefDefType], [Name]) VALUES (103, 'IOPOINT_R')",
            "INSERT INTO [I/O device] ([RefDevice], [Name]) VALUES (11, 'rtunetAnalogIn')",
            "INSERT INTO [I/O device] ([RefDevice], [Name]) VALUES (12, 'rtunetDigitalIn')",
            "INSERT INTO [Symbols] ([RefSymbols], [Name], [RefVarInstance], [RefResourcePOU], [RefScope], [RefDefType], [RefGroup], [Order]) VALUES (7, 'DNPAI5', 1, 1, 1, 102, 3, 1)",
            "INSERT INTO [Symbols] ([RefSymbols], [Name], [RefVarInstance], [RefResourcePOU], [RefScope], [RefDefType], [RefGroup], [Order]) VALUES (8, 'DNPBO3', 1, 1, 1, 101, 1, 2)",
        };

        private static void MakeProjectDatabase(string dbPath)
        {
            var file = dbPath.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[0]);
            using (var session = DbUtil.GetConnection(dbPath))
            {
                foreach (var table in Tables)
                {
                    session.DoCommand("CREATE TABLE " + table);
                }
                foreach (var row in Rows)
                {
                    session.DoCommand(row);
                }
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
            Assert.Equal("2,3,3,5,80,10,4:1:2,102,0,1,0,0,0,0", (string) _dataSet.IsaParams.Find(symbol.Hook)["Val"]);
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
            dnp.ParamString = "2,3,3,5,80,10,4:1:2,102,0,1,0,0,0,0";

            // The protocols.txt line of the point: 5 %, 80 % and 10 % of 0..32767, rounded, and
            // the absolute-values flag set.
            Assert.Equal("2,3,3,1638,26214,3277,4:1:2,102,1,1,0,0,0,0", dnp.FileParamString);
        }

        [Fact]
        public void BinaryOutputString_InTheLastMigratorsLayout_KeepsItsMappingsAndControlActions()
        {
            var dnp = Symbol("DNPBO3").DnpParams;
            dnp.ParamString = "1,2,0,-1:-1:-1,16,101,3:4:2,-1:-1:-1";

            Assert.True(dnp.TripCloseModeEnabled);
            Assert.Equal(-1, dnp.SlotCard);
            Assert.Equal(3, dnp.SlotTrip);
            Assert.Equal(4, dnp.ChannelTrip);
            Assert.Equal(2, dnp.OffsetTrip);
            Assert.Equal(-1, dnp.SlotCardClose);
            // The default-online field follows the close mapping.
            Assert.Equal("1,2,0,-1:-1:-1,16,101,3:4:2,-1:-1:-1,0", dnp.ParamString);
        }

        [Fact]
        public void ProjectDefaults_WithoutASymbol_TakeTheirDataTypeFromTheString()
        {
            var dnp = new DnpSymbolParams(null, _dataSet, "AI", 102, _logger, new ChangeCounter());

            dnp.ParamString = "1,5,5,0,100,0,-1:-1:-1,103,1,0,0,0,0,0";

            Assert.Equal(103, dnp.RefDefType);
            Assert.True(dnp.IsReal);
            Assert.Equal(new[] {5}, dnp.AvailableStaticVariations);
        }

        [Fact]
        public void ChangingAnAbsoluteLimit_MovesItsPercentageAndTellsTheListener()
        {
            var counter = new ChangeCounter();
            var dnp = new DnpSymbolParams(null, _dataSet, "AI", 102, _logger, counter);

            dnp.HighLimitNumeric.Value = 16383.5m;

            Assert.Equal(50m, dnp.HighLimitPercent.Value);
            Assert.Equal(1, counter.Count);
        }
    }
}
