using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Moq;
using RtuAdmin.App;
using RtuAdmin.App.Capture;
using RtuAdmin.App.Components;
using RtuAdmin.App.EventLog;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Threading;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.G30SA.DiagControlsG30;
using RtuAdmin.App.Ports;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Protocols.Parsers;
using RtuAdmin.App.RtuTimeZone;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.Framework.Protocols;
using Xunit;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The app's feature folders: the capture analyser's protocol parsers, protocol settings in the
    /// parameter store and their configuration text, time zones, and the module parameter store.
    /// </summary>
    public class FeatureTests
    {
        private const int ParserKingfisher = 0;
        private const int ParserDnp = 1;
        private const int ParserModbusTcp = 2;
        private const int ParserModbusRtu = 3;
        private const int ParserUnknown = 4;

        private static string Describe(byte[] packet, int expectedParser)
        {
            var index = ProtocolFinder.Find(packet, false);
            Assert.Equal(expectedParser, index);
            return ProtocolFinder.GetParser(index, packet).GetDescription();
        }

        [Fact]
        public void KingfisherPacketIsDescribedByFunctionAndRelay()
        {
            var packet = new byte[] {0xAE, 5, 10, 7, 0, 0, 12, 0, 0, 0, 0, 0, 0, 0};
            KfUtil.AppendCRC(packet);
            Assert.Equal("GetDataBlocks", Describe(packet, ParserKingfisher));
            var parser = ProtocolFinder.GetParser(ParserKingfisher, packet);
            Assert.Equal(7, parser.SourceRtu);
            Assert.Equal(5, parser.TargetRtu);

            packet[4] = 9;
            KfUtil.AppendCRC(packet);
            Assert.Equal("Via9, GetDataBlocks", Describe(packet, ParserKingfisher));
        }

        [Fact]
        public void DnpPacketIsDescribedByLinkAndApplicationLayers()
        {
            var packet = new byte[] {0x05, 0x64, 0x0B, 0xC4, 0x01, 0x00, 0x03, 0x00, 0x00, 0x00, 0xC0, 0xC1, 0x01, 0x3C, 0x02, 0x06, 0x00, 0x00};
            Assert.Equal("Unconfirmed User Data (0xC4), Read (0x01), object: Class Scans (0x3C), variation: 0x02",
                Describe(packet, ParserDnp));
            var parser = ProtocolFinder.GetParser(ParserDnp, packet);
            Assert.Equal(3, parser.SourceRtu);
            Assert.Equal(1, parser.TargetRtu);
        }

        [Fact]
        public void ModbusTcpPacketIsDescribedByUnitAndFunction()
        {
            var packet = new byte[] {0x00, 0x01, 0x00, 0x00, 0x00, 0x06, 0x11, 0x03, 0x00, 0x00, 0x00, 0x0A};
            Assert.Equal("Unit Identifier: 17  Read multiple registers (0x03)", Describe(packet, ParserModbusTcp));
        }

        [Fact]
        public void ModbusRtuPacketNeedsItsCrcAndAKnownFunction()
        {
            var packet = new byte[] {0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0x00, 0x00};
            var crc = new CRC_Modbus().crc16(packet, packet.Length - 2);
            packet[6] = (byte) (crc >> 8);
            packet[7] = (byte) (crc & 0xFF);
            Assert.Equal("Slave Address: 1  Read multiple registers (0x03)", Describe(packet, ParserModbusRtu));

            packet[7] ^= 0xFF;
            Assert.Equal("Unknown", Describe(packet, ParserUnknown));
        }

        [Fact]
        public void PacketOfNoKnownProtocolFallsToUnknown()
        {
            Assert.Equal("Unknown", Describe(new byte[] {0x10, 0x20, 0x30}, ParserUnknown));
            Assert.Equal(-1, ProtocolFinder.Find(null, false));
            Assert.Null(ProtocolFinder.GetParser(-1, null));
        }

        // Capture exported as text: the packets in the workspace's cache (its start note and a
        // received packet, added as the workspace adds them) are written by the exporter its
        // Export button uses, one row each, laid out by the workspace's rules; NEWEST writes the
        // last ones only.
        [Fact]
        public void CaptureExportWritesEachCachedPacketAsOneRow()
        {
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            var cache = new CaptureCache(logger);
            var path = Path.GetTempFileName();
            using (new CommsAnalyzerWorkspace(Mock.Of<IOwningWindow>(), cache, Mock.Of<IAccessControl>(), logger))
            {
                var rules = CommsAnalyzerWorkspace.Rules;
                rules.BytesPerLine = 8;
                rules.HexSpacing = 1;
                rules.UseHexSpacing = false;
                rules.AlphaSpacing = 0;
                rules.LowercaseHex = false;
                rules.OffsetFormat = CaptureFileRules.NumberFormat.Decimal;
                rules.MessageFormatMode = CaptureFileRules.FormatMode.Comma;
                cache.AddInfoText("Start capturing\nCOM1");
                var packet = new byte[] {0x00, 0x01, 0x00, 0x00, 0x00, 0x06, 0x11, 0x03, 0x00, 0x00, 0x00, 0x0A};
                cache.AddObject(new CapturePacket(packet, KfCommsAnalyserDataArgs.DataMode.RX, null));
                var exporter = new CaptureExporter(logger);
                const string packetRow = ",0,0,,Modbus TCP,,\"Unit Identifier: 17  Read multiple registers (0x03)\",\"0\n8\","
                                         + "\"00 01 00 00 00 06 11 03\n00 00 00 0A \",\"........\n....\"";

                Assert.True(exporter.Export(path, cache, CaptureRangeMode.ALL, 0, new int[0]));
                var rows = File.ReadAllText(path).Split(new[] {"\r\n"}, StringSplitOptions.None);
                Assert.Equal(3, rows.Length);
                Assert.EndsWith(",,,,,,\"Start capturing\nCOM1\",\"\",\"\",\"\"", rows[0]);
                Assert.EndsWith(packetRow, rows[1]);
                Assert.Equal("", rows[2]);

                Assert.True(exporter.Export(path, cache, CaptureRangeMode.NEWEST, 1, new int[0]));
                rows = File.ReadAllText(path).Split(new[] {"\r\n"}, StringSplitOptions.None);
                Assert.Equal(2, rows.Length);
                Assert.EndsWith(packetRow, rows[0]);
            }
            File.Delete(path);
        }

        // Export with Newest left at the dialog's 100000 on a shorter capture writes every packet.
        [Fact]
        public void CaptureExportOfMoreNewestThanCapturedWritesEveryPacket()
        {
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            var cache = new CaptureCache(logger);
            var path = Path.GetTempFileName();
            using (new CommsAnalyzerWorkspace(Mock.Of<IOwningWindow>(), cache, Mock.Of<IAccessControl>(), logger))
            {
                cache.AddInfoText("Start capturing\nCOM1");
                cache.AddInfoText("Stop");

                Assert.True(new CaptureExporter(logger).Export(path, cache, CaptureRangeMode.NEWEST, 100000, new int[0]));
                Assert.Equal(3, File.ReadAllText(path).Split(new[] {"\r\n"}, StringSplitOptions.None).Length);
            }
            File.Delete(path);
        }

        // Event log exported as CSV: the workspace's Export writes the header and one line per
        // event of the RTU's log to the file the user names in the save dialog (answered here as a
        // user would: the path typed into its file-name box, then Save).
        [Fact]
        public void EventLogExportWritesTheHeaderAndOneCsvLinePerEvent()
        {
            string root = Path.Combine(Path.GetTempPath(), "eventlog-" + Guid.NewGuid().ToString("N"));
            string csv = Path.Combine(root, "events.csv");
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            ToolboxProject project = OpenProject(NewProjectFolder(root), NewCommandQueue(logger), logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            rtu.EvtLogInfo.ElData.Rows.Add("GridViewImage.9", "Older", 41u, new DateTime(2024, 3, 5, 14, 7, 9, 45), 7, "PUMP_RUN   ", "1", 1, "01", 3, 2);
            rtu.EvtLogInfo.ElData.Rows.Add("GridViewImage.9", "Older", 42u, new DateTime(2024, 3, 5, 14, 7, 10, 500), 7, "LEVEL", "12.5", 0, "00", 4, 1);
            // The workspace reaches the main window through ToolboxApplication.RootForm (internal to the app).
            FieldInfo rootForm = typeof(MainForm).Assembly.GetType("RtuAdmin.App.ToolboxApplication").GetField("RootForm");
            object previous = rootForm.GetValue(null);
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    Thread.CurrentThread.Name = "MainUI";
                    var access = Mock.Of<IAccessControl>();
                    var context = Mock.Of<ICurrentContextService>();
                    var form = new MainForm(true, context, new ChangeBroadcaster<ILifecycleScope>(), new Clock());
                    rootForm.SetValue(null, form);
                    using (form)
                    using (var workspace = new EventWorkspace(form, new RtuTreeNode(rtu, access, context, logger, form.Dispatcher), access, logger))
                    using (var timer = new System.Windows.Forms.Timer {Interval = 100})
                    {
                        timer.Tick += (sender, e) => AnswerSaveDialog(timer, csv);
                        timer.Start();
                        typeof(EventWorkspace).GetMethod("btnSave_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(workspace, new object[] {null, EventArgs.Empty});
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
            }) {IsBackground = true};
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            bool ended = ui.Join(TimeSpan.FromSeconds(60));
            rootForm.SetValue(null, previous);
            project.Close();

            Assert.True(ended, "The save dialog was not answered.");
            Assert.True(failure == null, "Export failed: " + failure);
            Assert.Equal("Id,Date,Time,RTU,Name,Value,Flags,Type,Priority\r\n"
                         + "41,05/03/2024,14:07:09.045,7,PUMP_RUN,\"1\",1,3,2\r\n"
                         + "42,05/03/2024,14:07:10.500,7,LEVEL,\"12.5\",0,4,1\r\n", File.ReadAllText(csv));
            Directory.Delete(root, true);
        }

        // The file dialog open on this thread gets the path in its file-name box and its Save clicked.
        private static void AnswerSaveDialog(System.Windows.Forms.Timer timer, string path)
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(x => !x.InvokeRequired && x.Modal);
            if (dialog == null)
            {
                return;
            }
            timer.Stop();
            var controls = Descendants(dialog).ToList();
            controls.OfType<ComboBox>().First(x => x.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            controls.OfType<Button>().First(x => x.Text.Replace("&", "") == "Save").PerformClick();
        }

        internal static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(x => new[] {x}.Concat(Descendants(x)));
        }

        [Fact]
        public void ProtocolSettingsGoThroughTheParameterStoreIntoTheConfigurationText()
        {
            var store = new ParamStoreDevice();
            var settings = new P6008ProtocolConfig {CommunicationType = P6008CommunicationType.ASCII, ShortPulseTime = "0.5", LongPulseTime = "2"};
            settings.Store(store);

            var loaded = new P6008ProtocolConfig();
            loaded.Load(store);
            Assert.Equal(
                "#Foxboro P6008 Configuration\nprotocol[24].type = 1\nprotocol[24].shortPulseTime = 500\nprotocol[24].longPulseTime = 2000\n\n",
                loaded.GetConfigText(null, 0, null));
        }

        [Fact]
        public void UnstoredProtocolSettingsLoadTheirDefaults()
        {
            var loaded = new VrrpProtocolConfig {VirtualRouterId = 9, Priority = 9, Interval = 9, VirtualIpAddress = "x"};
            loaded.Load(new ParamStoreDevice());
            Assert.Equal(
                "#VRRP Configuration\nprotocol[26].id = 1\nprotocol[26].priority = 100\nprotocol[26].interval = 1\nprotocol[26].address = 192.168.0.254\n\n",
                loaded.GetConfigText(null, 0, null));
        }

        [Fact]
        public void ModuleParameterIsStoredPerProcessorAndFallsBackToTheSharedValue()
        {
            var device = new ParamStoreDevice();
            device.SetIntParam("Gain", 7);
            device.SetIntParam("Gain", 9, 2);

            Assert.Equal(9, device.GetIntParam("Gain", 0, 2));
            Assert.Equal(7, device.GetIntParam("Gain", 0, 3));
            Assert.Equal("9", device.GetParam("Gain.2"));

            device.SetBoolParam("Enabled", true, 0);
            Assert.True(device.GetBoolParam("Enabled", false));

            device.SetParam("H_CounterMask", "0x05", 2);
            Assert.True(device.GetMaskProperty("H_CounterMask", 2, 2));
            Assert.False(device.GetMaskProperty("H_CounterMask", 1, 2));
        }

        [Fact]
        public void TimeZoneIsWrittenToRtuTxtAsTheShiftBackToUtc()
        {
            var text = new StringBuilder();
            new TimeZoneConfigBrain(new TimeZoneStore {TimeZoneId = "AUS Eastern Standard Time", MinutesTimeZoneIsAfterUtc = 600})
                .AppendRtuTxtInfoTo(text);
            Assert.Equal("timezone = LST-10:00\n", text.ToString());

            text.Clear();
            new TimeZoneConfigBrain(new TimeZoneStore {TimeZoneId = TimeZoneIdioms.UnspecifiedTimeZoneId, MinutesTimeZoneIsAfterUtc = 600})
                .AppendRtuTxtInfoTo(text);
            Assert.Equal("", text.ToString());
        }

        [Fact]
        public void EventTimestampsShiftByTheRtuZoneWithinFourteenHours()
        {
            var brain = new RtuLocalTimeBrain();
            var rtuEvent = new RTUEvent {Timestamp = 86400, TimestampMsec = 500};

            brain.SetTimeZone(new KFStatusEventArgs {TimeZoneEnabled = true, TimeZone = -330});
            Assert.Equal(new DateTime(1970, 1, 1, 18, 30, 0, 500), brain.GetTimestamp(rtuEvent));
            Assert.Equal("RTU Time (UTC-05:30)", brain.GetTimestampColumnHeading());

            brain.SetTimeZone(new KFStatusEventArgs {TimeZoneEnabled = true, TimeZone = 15 * 60});
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, 500), brain.GetTimestamp(rtuEvent));
            Assert.Equal("RTU Time", brain.GetTimestampColumnHeading());
        }

        [Fact]
        public void StoredZoneUnknownToTheSystemIsOfferedAndStoredBack()
        {
            var store = new TimeZoneStore {TimeZoneId = "Nowhere Standard Time", MinutesTimeZoneIsAfterUtc = 345};
            using (var combo = new ComboBox())
            {
                var brain = new TimeZoneSelectorBrain(combo, store);
                brain.Load();
                brain.SelectStored();
                Assert.Equal("(UTC+05:45) Nowhere Standard Time", ((TimeZoneInfo) combo.SelectedItem).DisplayName);

                store.TimeZoneId = null;
                store.MinutesTimeZoneIsAfterUtc = 0;
                brain.StoreSelected();
                Assert.Equal("Nowhere Standard Time", store.TimeZoneId);
                Assert.Equal(345, store.MinutesTimeZoneIsAfterUtc);
            }
        }

        // RTU properties: the zone picked in the dialog's time-zone box (the selector over the RTU)
        // is kept on the RTU through a save of the project.
        [Fact]
        public void TimeZoneChosenForAnRtuIsKeptWithTheProject()
        {
            string root = Path.Combine(Path.GetTempPath(), "timezone-" + Guid.NewGuid().ToString("N"));
            string folder = NewProjectFolder(root);
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            var queue = NewCommandQueue(logger);
            var zone = TimeZoneInfo.GetSystemTimeZones().First(x => x.BaseUtcOffset == TimeSpan.FromHours(10));

            ToolboxProject project = OpenProject(folder, queue, logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            using (var combo = new ComboBox())
            {
                var selector = new TimeZoneSelectorBrain(combo, rtu);
                selector.Load();
                combo.SelectedItem = zone;
                selector.StoreSelected();
            }
            project.Database.Save(project.DbPath);
            project.Close();

            ToolboxProject reopened = OpenProject(folder, queue, logger);
            int id = Convert.ToInt32(reopened.SelectRTUs().Rows.Cast<DataRow>().Single()["RTUID"]);
            Assert.Equal(zone.Id, DBParams.Get(reopened.Rtus.ParamTable, "TimeZoneId", id));
            Assert.Equal("600", DBParams.Get(reopened.Rtus.ParamTable, "MinutesTimeZoneIsAfterUtc", id));
            reopened.Close();
            Directory.Delete(root, true);
        }

        // Port properties: the port's protocols are ticked in the dialog's protocol table, and OK
        // writes the changed ticks back into the port's selection.
        [Fact]
        public void PortDialogTicksThePortsProtocolsAndOkWritesTheTicksBack()
        {
            string root = Path.Combine(Path.GetTempPath(), "portdlg-" + Guid.NewGuid().ToString("N"));
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            ToolboxProject project = OpenProject(NewProjectFolder(root), NewCommandQueue(logger), logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            var port = new PortData((IPortModel) null) {Category = PortCategory.Serial, Name = "Com 1", PortConfig = new PortConfig(logger)};
            port.PortConfig.Protocols = "8,4";
            var protocols = new[] {RtuProtocolType.DNP_SLAVE, RtuProtocolType.MODBUS_RTU_SLAVE, RtuProtocolType.HART}
                .Select(x => new ProtocolData {ProtocolName = x.ToString(), ProtocolType = x, Categories = uint.MaxValue, ProtConfig = new ProtocolConfig {ProcessorId = rtu.ProcessorId}})
                .ToList();
            var ports = new List<IPortData> {port};

            using (Form dialog = new PortConfigDialogFactory(Mock.Of<ICurrentContextService>()).Create(Mock.Of<IOwningWindow>(), false, project, port,
                       ports, ports, protocols, rtu, false, logger, 0, null, null, Mock.Of<IAccessControl>()))
            {
                dialog.Show();
                var rows = Descendants(dialog).OfType<ProtocolTable>().Single().Rows.Cast<DataGridViewRow>()
                    .ToDictionary(x => (RtuProtocolType) x.Cells["ProtocolType"].Value, x => x.Cells["Use"]);
                Assert.Equal(new[] {true, true, false}, protocols.Select(x => Convert.ToBoolean(rows[x.ProtocolType].Value)));

                rows[RtuProtocolType.DNP_SLAVE].Value = false;
                rows[RtuProtocolType.HART].Value = true;
                Descendants(dialog).OfType<Button>().Single(x => x.Text == "OK").PerformClick();
            }
            Assert.Equal("4,19", port.PortConfig.Protocols);
            project.Close();
            Directory.Delete(root, true);
        }

        // RTU Properties, Protocols, DNP3 slave Settings..., Archive: the settings the settings
        // dialog hands back are stored with the RTU dialog's OK, so protocols.txt archives the
        // chosen analog input hourly for the chosen days.
        [Fact]
        public void DnpArchiveSettingsAcceptedForAnRtuReachProtocolsTxt()
        {
            string root = Path.Combine(Path.GetTempPath(), "archive-" + Guid.NewGuid().ToString("N"));
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            ToolboxProject project = OpenProject(NewProjectFolder(root), NewCommandQueue(logger), logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id);
            project.Protocols.AddDevice(rtu.Id, RtuProtocolType.DnpSlave, rtu.ProcessorId);
            rtu.IsaGraf.Setup(true);
            IsaGrafTests.MakeProjectDatabase(rtu.IsaGraf.GetIsaSystem(rtu.ProcessorId).DBConnectionPath,
                "INSERT INTO [Symbols] ([RefSymbols], [Name], [RefVarInstance], [RefResourcePOU], [RefScope], [RefDefType], [RefGroup], [Order]) VALUES (7, 'DNPAI0', 1, 1, 1, 56, 3, 1)");
            IsaGrafTests.LoadOnCommandThread(project, rtu.IsaGraf.FindIsaDataSet(rtu.ProcessorId));
            var accepted = new DnpArchivingParams(1);
            accepted.Hourly.Names = accepted.Daily.Names = new[] {"DNPAI0"};
            accepted.Hourly.On = true;
            accepted.Hourly.Days = 30;
            accepted.Hourly.ActiveItems[0] = true;
            accepted.Hourly.CalcOptionItems[0] = 2;

            using (var dialog = new RtuConfigDialog(rtu, project, false, null, Mock.Of<ICurrentContextService>(), rtu.LegacyInterop,
                       Mock.Of<ISubscriptionService>(), project.Modules, Mock.Of<IAccessControl>(x => x.HasPermission(It.IsAny<PermissionID>())),
                       Mock.Of<IRtuLoader>(), Mock.Of<IOwningWindow>(), Mock.Of<INavigationController>(), logger) {DnpArchParams = accepted})
            {
                dialog.Show();
                dialog.AcceptButton.PerformClick();
            }

            string text = project.Protocols.MakeProtocolsConfigText(rtu, rtu.ProcessorId);
            Assert.Contains("hourlyArchiveSymbol1 = DNPAI0,4,2\n", text);
            Assert.Contains("hourlyArchiveSymbols = 1\nhourlyArchivePeriod = 30\n", text);
            Assert.DoesNotContain("daily", text);
            project.Close();
            Directory.Delete(root, true);
        }

        // Download of a new RTU's DNP3 slave: protocols.txt carries the slave's own receive
        // fragment size (default 1024), not its transmit one (default 2048).
        [Fact]
        public void DnpSlaveReceiveFragmentSizeReachesProtocolsTxt()
        {
            string root = Path.Combine(Path.GetTempPath(), "dnprx-" + Guid.NewGuid().ToString("N"));
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            ToolboxProject project = OpenProject(NewProjectFolder(root), NewCommandQueue(logger), logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id);
            project.Protocols.AddDevice(rtu.Id, RtuProtocolType.DnpSlave, rtu.ProcessorId);
            rtu.IsaGraf.Setup(true);
            IsaGrafTests.MakeProjectDatabase(rtu.IsaGraf.GetIsaSystem(rtu.ProcessorId).DBConnectionPath);
            IsaGrafTests.LoadOnCommandThread(project, rtu.IsaGraf.FindIsaDataSet(rtu.ProcessorId));

            string text = project.Protocols.MakeProtocolsConfigText(rtu, rtu.ProcessorId);
            Assert.Contains("protocol[8].max_tx_frag = 2048\n", text);
            Assert.Contains("protocol[8].max_rx_frag = 1024\n", text);
            project.Close();
            Directory.Delete(root, true);
        }

        // New RTU, then Module Properties of its processor: the pre-installed power supply and
        // processor are listed with their slots, and a port edited there (Ports > Edit > OK, then
        // OK, which hands the dialog's ports to UpdateModulePorts) keeps its timeout into the project file.
        [Fact]
        public void PortEditedInTheModuleDialogOfANewRtuIsSaved()
        {
            string root = Path.Combine(Path.GetTempPath(), "modules-" + Guid.NewGuid().ToString("N"));
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            ToolboxProject project = OpenProject(NewProjectFolder(root), NewCommandQueue(logger), logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            var processor = project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id)[0];
            DataTable listed = rtu.GetModuleDataTable();
            Assert.Equal(new[] {"31 in 0", "60 in 1"}, listed.Rows.Cast<DataRow>().Select(x => x["ComponentType"] + " in " + x["SlotNumber"]).OrderBy(x => x));

            using (var dialog = new App.Views.ModuleConfigDlg(Mock.Of<IOwningWindow>(), false, processor, rtu, project, listed, false, null, rtu.LegacyInterop,
                       project.Modules, logger, Mock.Of<IAccessControl>(x => x.HasPermission(It.IsAny<PermissionID>()))))
            {
                dialog.Show();
                IPortData serial = dialog.Ports.Single(x => x.PortNumber == 2);
                Assert.Equal("Serial", serial.Name);
                serial.Timeout = 2500;
                typeof(App.Views.ModuleConfigDlg).GetMethod("OnPortChanged", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dialog, new object[] {serial, serial.CardSlotNumber});
                project.Ports.UpdateModulePorts(processor.Id, dialog.Ports, rtu.ProcessorId);
                Assert.Equal(2500, Convert.ToInt32(project.Database.TblPort.Select("PortID = " + serial.PortId).Single()["Timeout"]));
            }
            project.Database.Save(project.DbPath);
            Assert.Contains(2500, DbUtil.GetRows("SELECT Timeout FROM Port", project.DbPath).Cast<DataRow>().Select(x => Convert.ToInt32(x["Timeout"])));
            project.Close();
            Directory.Delete(root, true);
        }

        // Module Properties of a new RTU's processor, Ports > Remove, then Cancel: the port comes
        // back on its own row, so a save leaves one port per row, not a second Serial port.
        [Fact]
        public void PortRemovedInTheModuleDialogThenCancelledIsOnePortAfterASave()
        {
            string root = Path.Combine(Path.GetTempPath(), "modules-" + Guid.NewGuid().ToString("N"));
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            ToolboxProject project = OpenProject(NewProjectFolder(root), NewCommandQueue(logger), logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            var processor = project.Modules.AddPreInstalledModules(RtuTypes.RTU, rtu.Id)[0];

            using (var dialog = new App.Views.ModuleConfigDlg(Mock.Of<IOwningWindow>(), false, processor, rtu, project, rtu.GetModuleDataTable(), false, null,
                       rtu.LegacyInterop, project.Modules, logger, Mock.Of<IAccessControl>(x => x.HasPermission(It.IsAny<PermissionID>()))))
            {
                dialog.Show();
                typeof(App.Views.ModuleConfigDlg).GetMethod("DeletePort", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dialog, new object[] {dialog.Ports.Single(x => x.PortNumber == 2)});
                dialog.Close();
            }
            project.Database.Save(project.DbPath);

            Assert.Equal(2, DbUtil.GetRows("SELECT PortID FROM Port", project.DbPath).Count);
            Assert.Equal(2, project.Repositories.Ports.GetAll().Count());
            project.Close();
            Directory.Delete(root, true);
        }

        // An RTU whose time zone is stored empty (NULL in the project file) is given a time zone,
        // which it takes.
        [Fact]
        public void RtuSettingStoredAsNullTakesANewValue()
        {
            string root = Path.Combine(Path.GetTempPath(), "nullparam-" + Guid.NewGuid().ToString("N"));
            var logger = ZenmezoLogger.GetRootLogger("FeatureTests");
            ICommandQueue queue = NewCommandQueue(logger);
            ToolboxProject project = OpenProject(NewProjectFolder(root), queue, logger);
            Rtu rtu = project.Rtus.AddImportedRTU(project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            project.Database.Save(project.DbPath);
            project.Close();
            using (var session = DbUtil.GetConnection(project.DbPath))
            {
                session.DoCommand("INSERT INTO RTUParam (ID, Name, Val) VALUES (" + rtu.Id + ", 'TimeZoneId', NULL)");
            }

            ToolboxProject reopened = OpenProject(project.ProjectPath, queue, logger);
            Rtu opened = reopened.Rtus.NewRtu(reopened.Database.TblRtu.Rows[0], false);
            opened.TimeZoneId = "UTC";

            Assert.Equal("UTC", opened.TimeZoneId);
            reopened.Close();
            Directory.Delete(root, true);
        }

        internal static string NewProjectFolder(string root)
        {
            string folder = Path.Combine(root, "Pumps");
            FileUtil.CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project"), folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default Project.sql"), folder + ".sql");
            DefaultProjectDatabase.EnsureCreated(folder, "tb3.mdb");
            return folder;
        }

        internal static ICommandQueue NewCommandQueue(ILogger logger)
        {
            return new CommandQueue(new SingleThreadDispatcher(logger, "CommandQueue"), new NullChangeListener<ICommandQueue>(), logger);
        }

        internal static ToolboxProject OpenProject(string folder, ICommandQueue queue, ILogger logger)
        {
            var project = new ToolboxProject(folder, false, new NullChangeListener<object>(), null, Mock.Of<ICurrentContextService>(),
                Mock.Of<IBackupService>(), Mock.Of<IOwningWindow>(), Mock.Of<INavigationController>(), () => null,
                Mock.Of<ISelectByDiscoveryController>(), Mock.Of<IRtuLoader>(), new NullChangeListener<IProject>(),
                new NullProjectStateListener(), queue, new Clock(), logger);
            project.Load();
            return project;
        }

        [Fact]
        public void MxDigitalInputPageKeepsChannelTypesInTheModeMasksAndAQuadTakesTheNextChannel()
        {
            var settings = new SettingsDictionary(2);
            settings.Add("H_CounterMask", "0x1");
            settings.Add("H_DIFreqMask", "0x2");
            settings.Add("H_QuadCntMask", "0x4");

            using (var page = new ConfigCtrl_MXDI(settings, 4, 2))
            {
                page.WriteSettings();
            }

            Assert.Equal("0x1", settings.Get("H_CounterMask"));
            Assert.Equal("0x2", settings.Get("H_DIFreqMask"));
            // A quad counter on channel 3 uses channel 4 as well, so both bits are set.
            Assert.Equal("0xC", settings.Get("H_QuadCntMask"));
        }

        [Fact]
        public void MxDigitalOutputPageOpensWithAPulseTimeOutOfRangeAndReadsItAsZero()
        {
            var settings = new SettingsDictionary(2);
            settings.Add("S_Pulse_On", "100,20000");
            settings.Add("S_Pulse_Off", "50,60");

            using (var page = new ConfigCtrl_MXDO(settings, 2, 2))
            {
                page.WriteSettings();
            }

            Assert.Equal("100,0", settings.Get("S_Pulse_On"));
            Assert.Equal("50,60", settings.Get("S_Pulse_Off"));
        }

        private class TimeZoneStore : ITimeZoneStore
        {
            public string TimeZoneId { get; set; }

            public int MinutesTimeZoneIsAfterUtc { get; set; }
        }

        /// <summary>
        /// One device row and its ID/Name/Val parameter table, as the project database holds them.
        /// </summary>
        private class ParamStoreDevice : Device, IProtocol
        {
            public ParamStoreDevice() : this(MakeDeviceTable())
            {
            }

            private ParamStoreDevice(DataTable devices)
                : base(devices, MakeParamTable(), devices.Rows[0], ZenmezoLogger.GetRootLogger("FeatureTests"))
            {
                IdName = "ID";
            }

            public override void UpdateModel()
            {
            }

            protected override void OnParamSet(string paramName, object value)
            {
            }

            private static DataTable MakeDeviceTable()
            {
                var table = new DataTable("Protocol");
                table.Columns.Add("ID", typeof(int));
                table.Rows.Add(4);
                return table;
            }

            private static DataTable MakeParamTable()
            {
                var table = new DataTable("ProtocolParam");
                table.Columns.Add("ID", typeof(int));
                table.Columns.Add("Name", typeof(string));
                table.Columns.Add("Val", typeof(string));
                return table;
            }
        }
    }
}
