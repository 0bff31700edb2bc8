using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Moq;
using RtuAdmin.App;
using RtuAdmin.App.Components;
using RtuAdmin.App.DiagControls;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Threading;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Views;
using Xunit;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// RTU types and redundancy: a G30 RTU's pre-installed modules, a second processor, mirroring,
    /// Switch and Copy Primary to Secondary, the advanced redundancy settings, and Paste of an RTU.
    /// </summary>
    public class RedundancyTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "redundancy-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("RedundancyTests");
        private readonly CommandQueue _queue;
        private readonly ToolboxProject _project;

        public RedundancyTests()
        {
            string folder = Path.Combine(_root, "Pumps");
            FileUtil.CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project"), folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project.sql"), folder + ".sql");
            DefaultProjectDatabase.EnsureCreated(folder, "tb3.mdb");
            _queue = new CommandQueue(new SingleThreadDispatcher(_logger, "RedundancyTests"), new NullChangeListener<ICommandQueue>(), _logger);
            _project = new ToolboxProject(folder, false, new NullChangeListener<object>(), null, Mock.Of<ICurrentContextService>(),
                Mock.Of<IBackupService>(), Mock.Of<IOwningWindow>(), Mock.Of<INavigationController>(), () => null,
                Mock.Of<ISelectByDiscoveryController>(), Mock.Of<IRtuLoader>(), new NullChangeListener<IProject>(),
                new NullProjectStateListener(), _queue, new Clock(), _logger);
            _project.Load();
        }

        public void Dispose()
        {
            _project.Close();
            _queue.Close();
            Directory.Delete(_root, true);
        }

        // New RTU of type G30: its pre-installed base, processor and power supply are named from the
        // class table, and each installs its points into the processor's ISaGRAF set.
        [Fact]
        public void NewG30RtuInstallsItsPreInstalledModules()
        {
            Rtu rtu = _project.Rtus.AddImportedRTU(_project.DefaultGroupId, RtuTypes.G30SA, "Substation", 8, 174);
            Module[] modules = _project.Modules.AddPreInstalledModules(RtuTypes.G30_SA, rtu.Id);
            IIsaGrafDataSet dataSet = LoadIsaGraf(rtu);

            foreach (Module module in modules)
            {
                module.IsaGraf.Install(rtu.ProcessorId);
            }

            Assert.Equal(new[] {"G30 Base", "G30 Processor", "PS-30"}, modules.Select(x => x.Name));
            Assert.NotNull(dataSet.Symbols.Find("Name", "SL01PS30AI1"));
            Assert.NotNull(dataSet.Symbols.Find("Name", "SL01PS30DO3"));
        }

        // New Module CP-30 on an RTU: the second processor is the secondary, and the ISaGRAF project
        // made for that level is the new processor's, not the primary's.
        [Fact]
        public void SecondProcessorIsTheSecondary()
        {
            Rtu rtu = NewRedundantRtu(out Module primary, out Module secondary);

            Assert.Equal(2, rtu.NumProcessors);
            Assert.Equal(RedundancyLevel.Secondary, secondary.ProcessorRedundancy());
            Assert.Equal(secondary.Id, rtu.GetProcessorId(secondary.ProcessorRedundancy()));
            Assert.Equal(primary.Id, rtu.GetProcessorId(primary.ProcessorRedundancy()));
        }

        // Mirror off, Switch, then Copy Primary processor settings to Secondary: the primary is
        // edited first, Switch edits the secondary, and the copy gives the secondary the primary's
        // module settings.
        [Fact]
        public void UnmirroredRtuSwitchesAndCopiesThePrimaryToTheSecondary()
        {
            Rtu rtu = NewRedundantRtu(out Module primary, out Module secondary);
            LoadIsaGraf(rtu);

            rtu.IsMirrored = false;
            Assert.True(rtu.HasRedundancy);
            Assert.Equal(primary.Id, rtu.ProcessorId);
            _project.RedundLevel = RedundancyLevel.Secondary;
            Assert.Equal(secondary.Id, rtu.ProcessorId);

            primary.SetIntParam("timeout", 503, primary.Id);
            rtu.CopyPrimaryIntoSecondary(true);
            Assert.Equal(503, primary.GetIntParam("timeout", 0, secondary.Id));
        }

        // The CP30's Advanced page opens the Advanced Redundancy Settings dialog; its OK stores the
        // settings on every CP30 of the RTU, from where the dialog reads them again.
        [Fact]
        public void AdvancedRedundancySettingsAcceptedAreStoredOnEachProcessor()
        {
            Rtu rtu = NewRedundantRtu(out Module primary, out Module secondary);
            var timer = new Timer {Interval = 100};
            timer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.OfType<AdvancedRedundancyDialog>().FirstOrDefault(x => x.Visible);
                if (dialog == null)
                {
                    return;
                }
                timer.Stop();
                var controls = Descendants(dialog).ToList();
                controls.OfType<NumericUpDown>().Single(x => x.Name == "symbolCyclesNumeric").Value = 4;
                controls.OfType<CheckBox>().Single(x => x.Name == "ignoreDnpCheck").Checked = true;
                controls.OfType<Button>().Single(x => x.Text == "OK").PerformClick();
            };

            using (var page = new ConfigCtrl_CP30(primary, new SettingsDictionary(primary.Id), primary.Id))
            {
                timer.Start();
                page.Controls.OfType<Button>().Single().PerformClick();
            }
            timer.Dispose();

            Assert.Equal(new[] {4, 4}, new[] {primary, secondary}.Select(x => x.GetIntParam("synchroniseSymbols", 0)));
            var settings = new AdvancedRedundancySettings();
            settings.Load(rtu);
            Assert.Equal(4, settings.SymbolCycles);
            Assert.True(settings.IgnoreDnp);
        }

        // Copy, then Paste of an RTU: the copy is an RTU of its own, with its own id.
        [Fact]
        public void PastedRtuHasItsOwnId()
        {
            Rtu rtu = _project.Rtus.AddImportedRTU(_project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            // As New RTU gives an RTU its id.
            var id = Guid.NewGuid();
            rtu.SetParam("id", id);
            rtu.Model.Id = id;
            rtu.SetParam("isagrafname", rtu.Name);
            _project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id);
            LoadIsaGraf(rtu);

            Rtu copy = _project.Copy(rtu, _project.DefaultGroupId, false);

            Assert.Equal(id.ToString(), rtu.GetParam("id"));
            Assert.True(Guid.TryParse(copy.GetParam("id"), out Guid copyId));
            Assert.NotEqual(id, copyId);
        }

        private Rtu NewRedundantRtu(out Module primary, out Module secondary)
        {
            Rtu rtu = _project.Rtus.AddImportedRTU(_project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            primary = _project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id)[0];
            secondary = _project.Modules.AddImportedModule(RTUModuleType.cp30Cp, 0, 2, rtu.Id);
            rtu.CalcNumProcessors();
            return rtu;
        }

        /// <summary>
        /// Each processor's ISaGRAF project is made from the template, as New RTU makes it, and
        /// loaded; the primary's set is given back.
        /// </summary>
        private IIsaGrafDataSet LoadIsaGraf(Rtu rtu)
        {
            int[] processors = {rtu.PrimaryProcId, rtu.SecondaryProcId};
            foreach (int processorId in processors.Where(x => x != 0))
            {
                rtu.IsaGraf.SetIsaGrafFolderName("ISaGRAF_Project_" + processorId, processorId);
            }
            rtu.IsaGraf.Setup(true);
            foreach (int processorId in processors.Where(x => x != 0))
            {
                IsaGrafTests.MakeProjectDatabase(rtu.IsaGraf.GetIsaSystem(processorId).DBConnectionPath);
                IsaGrafTests.LoadOnCommandThread(_project, rtu.IsaGraf.FindIsaDataSet(processorId));
            }
            return rtu.IsaGraf.FindIsaDataSet(rtu.PrimaryProcId);
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(x => new[] {x}.Concat(Descendants(x)));
        }
    }
}
