/*
 * Builds the DNP listen-port and transmit-port editors onto a control collection supplied by the
 * caller, and writes their values back into a DNP slave protocol config. ConfigureIpPorts creates
 * one label per port and passes each spinner to AddIpPorts with a fixed row index (5 for listen, 6
 * for transmit). AddIpPorts positions the label and spinner from that index, assigns tab order,
 * limits the range and adds both controls to the collection. UpdateIpConfig copies whatever the
 * two spinners currently hold into the shared config object.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    public class DnpIpPortConfiguration : UserControl
    {
        private const int DELTAY = 46;
        private const int LABELX = 22;
        private const int NUMERICX = 25;
        private const int STARTY = 40;
        private readonly DnpSlaveProtocolConfig _conf;
        private readonly NumericUpDown _listenDnpPortNumeric;
        private readonly NumericUpDown _transmitDnpPortNumeric;
        /// <summary>
        /// Controls are added to this collection rather than to this control's own Controls, so
        /// they appear on whatever container the caller passed in.
        /// </summary>
        private readonly Control.ControlCollection _controls;

        public DnpIpPortConfiguration(
            DnpSlaveProtocolConfig config,
            NumericUpDown listenDnpPortNumeric,
            NumericUpDown transmitDnpPortNumeric,
            Control.ControlCollection controls)
        {
            _conf = config;
            _listenDnpPortNumeric = listenDnpPortNumeric;
            _transmitDnpPortNumeric = transmitDnpPortNumeric;
            _controls = controls;
        }

        public void AddIpPorts(int index, int configValue, NumericUpDown portUpDown, string name, Label label, string labelName, string labelStr)
        {
            label.AutoSize = true;
            label.ForeColor = Color.Black;
            // The row's Y comes from the index; for example, index 5 gives 40 + 46*5 + 7 = 277 for
            // the label, and 294 for the spinner below it.
            label.Location = new Point(LABELX, STARTY + DELTAY * index + 7);
            label.Name = labelName;
            label.Size = new Size(90, 13);
            // Label tab indices start at 10 and spinner tab indices start at 30, which keeps the
            // two kinds of control in separate tab ranges.
            label.TabIndex = 10+index;
            label.Text = labelStr;
            label.TextAlign = ContentAlignment.TopCenter;
            _controls.Add(label);
            
            portUpDown.Location = new Point(NUMERICX, STARTY + DELTAY * index + 24);
            portUpDown.Name = name;
            portUpDown.Size = new Size(70, 20);
            portUpDown.TabIndex = 30 + index;
            portUpDown.Minimum = 1;
            portUpDown.Maximum = 65535;
            // Value is set after Minimum and Maximum, so a config value outside 1–65535 makes
            // NumericUpDown throw ArgumentOutOfRangeException.
            portUpDown.Value = configValue;
            _controls.Add(portUpDown);
        }

        public void ConfigureIpPorts(int listenPort, int transmitPort)
        {
            var listenDnpPortLabel = new Label();
            AddIpPorts(5, listenPort, _listenDnpPortNumeric, "listenDnpPortNumeric", listenDnpPortLabel, "listenDnpPortLabel", "TCP/UDP port number to listen on when the RTU is a Slave");
            var tranmistDnpPortLabel = new Label();
            AddIpPorts(6, transmitPort, _transmitDnpPortNumeric, "transmitDnpPortNumeric", tranmistDnpPortLabel, "tranmistDnpPortLabel", "TCP/UDP port number to transmit to when the RTU is a Master");
        }

        public void UpdateIpConfig()
        {
            // The decimal-to-int cast cannot overflow because the spinner range is capped at
            // 65535.
            _conf.ListenDnpPort = (int) _listenDnpPortNumeric.Value;
            _conf.TransmitDnpPort = (int) _transmitDnpPortNumeric.Value;
        }
    }
}
