using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Moq;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Ports;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// Module Properties, Ports, Edit: the port dialog edits the settings of the port's own config
    /// type, and the module dialog's OK stores them through PortCollection (UpdateModulePorts),
    /// where they are read back.
    /// </summary>
    public class PortSettingsTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "portsettings-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("PortSettingsTests");
        private readonly ToolboxProject _project;
        private readonly Rtu _rtu;
        private readonly Module _processor;

        public PortSettingsTests()
        {
            _project = FeatureTests.OpenProject(FeatureTests.NewProjectFolder(_root), FeatureTests.NewCommandQueue(_logger), _logger);
            _rtu = _project.Rtus.AddImportedRTU(_project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            _processor = _project.Modules.AddPreInstalledModules(RtuTypes.RTU, _rtu.Id)[0];
        }

        public void Dispose()
        {
            _project.Close();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void EthernetAddressesAreStoredAndWrittenToTheConfigText()
        {
            Form dialog = EditPort(1, out _);
            TextBox[] boxes = Group(dialog, "Ethernet Settings").Controls.OfType<TextBox>().ToArray();
            boxes[0].Text = "10.20.30.40";
            boxes[1].Text = "255.255.0.0";
            boxes[2].Text = "10.20.0.1";
            PressOk(dialog);

            var ethernet = (PortConfigEthernet) Saved(1).PortConfig;
            Assert.Equal(new[] {"10.20.30.40", "255.255.0.0", "10.20.0.1"}, new[] {ethernet.IPAddress, ethernet.NetMask, ethernet.Gateway});
            string text = _project.Ports.GetPort(Saved(1).PortId, null, _rtu.Model).MakeConfigText();
            Assert.Contains(".address = 10.20.30.40\n", text);
            Assert.Contains(".netmask = 255.255.0.0\n", text);
        }

        // A wrong address is marked and keeps the dialog open; nothing of the dialog reaches the port.
        [Fact]
        public void AnInvalidAddressIsRefusedAndNothingIsStored()
        {
            Form dialog = EditPort(1, out IPortData port);
            TextBox[] boxes = Group(dialog, "Ethernet Settings").Controls.OfType<TextBox>().ToArray();
            boxes[0].Text = "10.20.30.400";
            boxes[2].Text = "10.20.0.1";
            dialog.Controls.OfType<Button>().Single(x => x.Text == "OK").PerformClick();

            Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
            Assert.Equal("0.0.0.0", ((PortConfigEthernet) port.PortConfig).Gateway);
            boxes[0].Text = "10.20.30.4";
            PressOk(dialog);
            Assert.Equal("10.20.30.4", ((PortConfigEthernet) Saved(1).PortConfig).IPAddress);
        }

        [Fact]
        public void SerialSpeedParityAndExternalModemAreStored()
        {
            Form dialog = EditPort(2, out _);
            ComboBox[] combos = Group(dialog, "Serial Settings").Controls.OfType<ComboBox>().ToArray();
            combos[0].SelectedItem = "19200";
            combos[2].SelectedItem = "E";
            var modem = FeatureTests.Descendants(dialog).OfType<ModemConfigControl>().Single();
            modem.HasModem = true;
            modem.InitString = "ATE0V0S0=1&W";
            PressOk(dialog);

            var serial = (PortConfigSerial) Saved(2).PortConfig;
            Assert.Equal(new[] {"19200", "E", "ATE0V0S0=1&W"}, new[] {serial.BaudRate, serial.Parity, serial.InitString});
            Assert.True(serial.HasModem);
            string text = _project.Ports.GetPort(Saved(2).PortId, null, _rtu.Model).MakeConfigText();
            Assert.Contains(".baud = 19200\n", text);
            Assert.Contains(".parity = E\n", text);
        }

        [Fact]
        public void ModemInitStringAndTimeoutsAreStored()
        {
            AddPort(RTUPortType.OPTION_D);
            Form dialog = EditPort(3, out _);
            var modem = FeatureTests.Descendants(dialog).OfType<ModemConfigControl>().Single();
            Assert.True(modem.HasModem);
            modem.InitString = "ATZ";
            modem.DialTimeout = 60;
            modem.OnlineInactivity = 120;
            modem.HangupAfter = 30;
            PressOk(dialog);

            var saved = (PortConfigModem) Saved(3).PortConfig;
            Assert.Equal("ATZ", saved.InitString);
            Assert.Equal(new[] {60, 120, 30}, new[] {saved.DialTimeout, saved.OnlineInactivity, saved.HangupAfter});
            Assert.True(saved.HasModem);
        }

        [Fact]
        public void RadioVendorAndAddressesAreStored()
        {
            AddPort(RTUPortType.OPTION_R2);
            Form dialog = EditPort(3, out _);
            var radio = FeatureTests.Descendants(dialog).OfType<RadioConfigControl>().Single();
            radio.VendorId = 22;
            radio.DestinationAddress = 100;
            radio.HoppingPattern = 3;
            PressOk(dialog);

            var saved = (PortConfigRadio) Saved(3).PortConfig;
            Assert.Equal(new[] {22, 100, 3}, new[] {saved.VendorId, saved.DestinationAdd, saved.HoppingPattern});
        }

        [Fact]
        public void UsbExternalStorageIsStored()
        {
            AddPort(RTUPortType.ONBOARD_USB);
            Form dialog = EditPort(3, out _);
            FeatureTests.Descendants(dialog).OfType<CheckBox>().Single(x => x.Text == "Use external storage").Checked = true;
            PressOk(dialog);

            Assert.True(((PortConfigUsb) Saved(3).PortConfig).UseExternalStorage);
        }

        private void AddPort(RTUPortType portType)
        {
            _project.Ports.AddDevice(portType, 3, 2, 2000, 3, _processor.Id, _rtu.ProcessorId, _processor);
        }

        private List<IPortData> _ports;

        /// <summary>
        /// The port dialog on the processor's port of this number, shown as Edit opens it.
        /// </summary>
        private Form EditPort(int number, out IPortData port)
        {
            _ports = PortCollection.GetPortData(_rtu, _rtu.ProcessorId);
            port = _ports.Single(x => x.PortNumber == number);
            Form dialog = new PortConfigDialogFactory(Mock.Of<ICurrentContextService>()).Create(Mock.Of<IOwningWindow>(), false, _project, port,
                _ports, _ports, new List<ProtocolData>(), _rtu, false, _logger, 0, null, null, Mock.Of<IAccessControl>());
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// The port dialog's OK, then the module dialog's: its ports go to UpdateModulePorts.
        /// </summary>
        private void PressOk(Form dialog)
        {
            dialog.Controls.OfType<Button>().Single(x => x.Text == "OK").PerformClick();
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            dialog.Dispose();
            _project.Ports.UpdateModulePorts(_processor.Id, _ports, _rtu.ProcessorId);
        }

        private IPortData Saved(int number)
        {
            return PortCollection.GetPortData(_rtu, _rtu.ProcessorId).Single(x => x.PortNumber == number);
        }

        private static GroupBox Group(Form dialog, string text)
        {
            return FeatureTests.Descendants(dialog).OfType<GroupBox>().Single(x => x.Text == text);
        }
    }
}
