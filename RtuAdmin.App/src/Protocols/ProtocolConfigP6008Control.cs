using System;
using System.Globalization;
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// The 6008 page: communication type and the short and long pulse times in seconds. OK is
    /// enabled only while both times are positive numbers.
    /// </summary>
    public class ProtocolConfigP6008Control : ProtocolParamsControl
    {
        private readonly P6008ProtocolConfig _conf;
        private readonly Button _okButton;
        private readonly ComboBox _type;
        private readonly TextBox _shortPulse;
        private readonly TextBox _longPulse;

        public ProtocolConfigP6008Control(P6008ProtocolConfig conf, Button okButton) : base("Protocols settings")
        {
            _conf = conf;
            _okButton = okButton;
            Name = "ProtocolConfigP6008Control";
            _type = AddChoice("Communication type:", Enum.GetNames(typeof (P6008CommunicationType)), (int) conf.CommunicationType);
            _shortPulse = AddText("Short pulse time (seconds):", conf.ShortPulseTime);
            _longPulse = AddText("Long pulse time (seconds):", conf.LongPulseTime);
            _shortPulse.TextChanged += (sender, e) => CheckTimeValues();
            _longPulse.TextChanged += (sender, e) => CheckTimeValues();
        }

        public void UpdateConfig()
        {
            _conf.CommunicationType = (P6008CommunicationType) _type.SelectedIndex;
            _conf.ShortPulseTime = _shortPulse.Text.Trim();
            _conf.LongPulseTime = _longPulse.Text.Trim();
        }

        private void CheckTimeValues()
        {
            decimal shortTime, longTime;
            _okButton.Enabled = decimal.TryParse(_shortPulse.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out shortTime) && shortTime > 0 &&
                                decimal.TryParse(_longPulse.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out longTime) && longTime > 0;
        }
    }
}
