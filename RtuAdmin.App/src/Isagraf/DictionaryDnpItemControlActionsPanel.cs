using System;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Models.DnpObjects;

namespace RtuAdmin.App.Isagraf
{
    /// <summary>
    /// The control actions a DNP3 binary output accepts, kept as the relay output block's flags:
    /// pulse on, pulse off, latch on, latch off and paired (trip/close) operation. Paired
    /// operation excludes the pulse and latch actions; choosing it puts the owner's mapping into
    /// trip/close mode.
    /// </summary>
    public class DictionaryDnpItemControlActionsPanel : UserControl
    {
        private readonly DictionaryDnpItemControl _owner;
        private readonly CheckBox _pulseOn = new CheckBox {Text = "Pulse on"};
        private readonly CheckBox _pulseOff = new CheckBox {Text = "Pulse off"};
        private readonly CheckBox _latchOn = new CheckBox {Text = "Latch on"};
        private readonly CheckBox _latchOff = new CheckBox {Text = "Latch off"};
        private readonly CheckBox _paired = new CheckBox {Text = "Paired operation (trip/close)"};
        private bool _updating;

        public DictionaryDnpItemControlActionsPanel(DictionaryDnpItemControl owner, DnpSymbolParams dnpParams)
        {
            _owner = owner;
            Size = new Size(385, 200);
            var checks = new[] {_pulseOn, _pulseOff, _latchOn, _latchOff, _paired};
            for (var i = 0; i < checks.Length; i++)
            {
                checks[i].AutoSize = true;
                checks[i].Location = new Point(20, 20 + i * 26);
                checks[i].CheckedChanged += ActionCheckedChanged;
                Controls.Add(checks[i]);
            }

            ControlActionsMask = dnpParams.ControlActions;
        }

        public int ControlActionsMask
        {
            get
            {
                return new DnpControlRelayOutputBlockModel(0)
                       {
                           PulseOn = _pulseOn.Checked,
                           PulseOff = _pulseOff.Checked,
                           LatchOn = _latchOn.Checked,
                           LatchOff = _latchOff.Checked,
                           PairedOperation = _paired.Checked
                       };
            }
            set
            {
                var crob = new DnpControlRelayOutputBlockModel(value);
                _updating = true;
                _pulseOn.Checked = crob.PulseOn;
                _pulseOff.Checked = crob.PulseOff;
                _latchOn.Checked = crob.LatchOn;
                _latchOff.Checked = crob.LatchOff;
                _paired.Checked = crob.PairedOperation;
                _updating = false;
                _owner.MapIoModeChanged(crob.PairedOperation);
            }
        }

        private void ActionCheckedChanged(object sender, EventArgs e)
        {
            if (_updating)
            {
                return;
            }

            if (((CheckBox) sender).Checked)
            {
                // Paired operation excludes the pulse and latch actions, and the reverse.
                var crob = new DnpControlRelayOutputBlockModel(ControlActionsMask);
                var paired = sender == _paired;
                crob.PulseOn &= !paired;
                crob.PulseOff &= !paired;
                crob.LatchOn &= !paired;
                crob.LatchOff &= !paired;
                crob.PairedOperation = paired;
                ControlActionsMask = crob;
                return;
            }

            _owner.MapIoModeChanged(_paired.Checked);
        }
    }
}
