using System;
using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Isagraf
{
    /// <summary>
    /// The control actions a DNP3 binary output accepts, one bit each: pulse on 0x01, pulse off
    /// 0x02, latch on 0x04, latch off 0x08, trip 0x10 and close 0x20. Trip and close exclude the
    /// pulse and latch actions; choosing either puts the owner's mapping into trip/close mode.
    /// </summary>
    public class DictionaryDnpItemControlActionsPanel : UserControl
    {
        private const int TripCloseMask = 0x10 | 0x20;

        private readonly DictionaryDnpItemControl _owner;
        private readonly CheckBox[] _actionChecks;
        private bool _updating;

        public DictionaryDnpItemControlActionsPanel(DictionaryDnpItemControl owner, DnpSymbolParams dnpParams)
        {
            _owner = owner;
            Size = new Size(385, 200);
            var names = new[] {"Pulse on", "Pulse off", "Latch on", "Latch off", "Trip", "Close"};
            _actionChecks = new CheckBox[names.Length];
            for (var i = 0; i < names.Length; i++)
            {
                _actionChecks[i] = new CheckBox {AutoSize = true, Location = new Point(20, 20 + i * 26), Text = names[i], Tag = 1 << i};
                _actionChecks[i].CheckedChanged += ActionCheckedChanged;
                Controls.Add(_actionChecks[i]);
            }

            ControlActionsMask = dnpParams.ControlActions;
        }

        public int ControlActionsMask
        {
            get
            {
                var mask = 0;
                foreach (var check in _actionChecks)
                {
                    if (check.Checked)
                    {
                        mask |= (int) check.Tag;
                    }
                }

                return mask;
            }
            set
            {
                _updating = true;
                foreach (var check in _actionChecks)
                {
                    check.Checked = (value & (int) check.Tag) != 0;
                }

                _updating = false;
                _owner.MapIoModeChanged((value & TripCloseMask) != 0);
            }
        }

        private void ActionCheckedChanged(object sender, EventArgs e)
        {
            var changed = (CheckBox) sender;
            if (_updating || !changed.Checked)
            {
                if (!_updating)
                {
                    _owner.MapIoModeChanged((ControlActionsMask & TripCloseMask) != 0);
                }

                return;
            }

            // Trip and close exclude the pulse and latch actions, and the reverse.
            var isTripClose = ((int) changed.Tag & TripCloseMask) != 0;
            var mask = ControlActionsMask;
            mask &= isTripClose ? TripCloseMask : ~TripCloseMask;
            ControlActionsMask = mask;
        }
    }
}
