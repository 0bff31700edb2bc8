using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Security.RBAC;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// Advanced DNP3 slave event settings: the RTU's event number and event time, and for each of
    /// the three event classes the maximum number of events and the maximum delay before they are
    /// reported.
    /// </summary>
    public class DnpAdvancedDialog : ConfigDialogBase
    {
        private readonly Button _okButton;
        private readonly NumericUpDown _eventNumber;
        private readonly NumericUpDown _eventTime;
        private readonly NumericUpDown[] _maxNumberEvents = new NumericUpDown[3];
        private readonly NumericUpDown[] _maxDelayTime = new NumericUpDown[3];

        public DnpAdvancedDialog(IAccessControl accessController) : base(accessController)
        {
            Text = "Advanced DNP3 Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(360, 260);

            _eventNumber = AddNumber("Event number:", 12);
            _eventTime = AddNumber("Event time:", 40);
            for (var i = 0; i < 3; i++)
            {
                _maxNumberEvents[i] = AddNumber("Class " + (i + 1) + " maximum number of events:", 80 + i * 56);
                _maxDelayTime[i] = AddNumber("Class " + (i + 1) + " maximum delay time:", 108 + i * 56);
            }

            _okButton = new Button {Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 228)};
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(274, 228)};
            Controls.Add(_okButton);
            Controls.Add(cancelButton);
            AcceptButton = _okButton;
            CancelButton = cancelButton;
        }

        public int EventNumber
        {
            get { return (int) _eventNumber.Value; }
            set { _eventNumber.Value = value; }
        }

        public int EventTime
        {
            get { return (int) _eventTime.Value; }
            set { _eventTime.Value = value; }
        }

        public int[] MaxNumberEvents
        {
            get { return new[] {(int) _maxNumberEvents[0].Value, (int) _maxNumberEvents[1].Value, (int) _maxNumberEvents[2].Value}; }
            set
            {
                for (var i = 0; i < 3; i++)
                {
                    _maxNumberEvents[i].Value = value[i];
                }
            }
        }

        public int[] MaxDelayTime
        {
            get { return new[] {(int) _maxDelayTime[0].Value, (int) _maxDelayTime[1].Value, (int) _maxDelayTime[2].Value}; }
            set
            {
                for (var i = 0; i < 3; i++)
                {
                    _maxDelayTime[i].Value = value[i];
                }
            }
        }

        protected override Button OkButton
        {
            get { return _okButton; }
        }

        private NumericUpDown AddNumber(string label, int top)
        {
            Controls.Add(new Label {AutoSize = true, Location = new Point(12, top + 3), Text = label});
            var box = new NumericUpDown {Location = new Point(250, top), Width = 90, Minimum = 0, Maximum = 999999};
            Controls.Add(box);
            return box;
        }
    }
}
