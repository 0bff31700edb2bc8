using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.EventLog
{
    /// <summary>
    /// Asks how many events to retrieve from the RTU: all of them, or the newest N.
    /// </summary>
    public class EventLogRetrieveOptionsForm : Form
    {
        private readonly RadioButton _allRadio;
        private readonly NumericUpDown _numberBox;

        public EventLogRetrieveOptionsForm()
        {
            Text = "Retrieve Events";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(260, 120);

            _allRadio = new RadioButton {Text = "All events", Location = new Point(12, 12), AutoSize = true, Checked = true};
            var newestRadio = new RadioButton {Text = "Newest", Location = new Point(12, 40), AutoSize = true};
            _numberBox = new NumericUpDown {Location = new Point(90, 38), Width = 80, Minimum = 1, Maximum = 100000, Value = 100};
            var okButton = new Button {Text = "OK", DialogResult = DialogResult.OK, Location = new Point(92, 84)};
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(174, 84)};
            _numberBox.ValueChanged += (sender, e) => newestRadio.Checked = true;
            Controls.AddRange(new Control[] {_allRadio, newestRadio, _numberBox, okButton, cancelButton});
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// 0 for all events, the number asked for, or -1 when the user cancels.
        /// </summary>
        public static int AskNumEvents()
        {
            using (var form = new EventLogRetrieveOptionsForm())
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return -1;
                }

                return form._allRadio.Checked ? 0 : (int) form._numberBox.Value;
            }
        }
    }
}
