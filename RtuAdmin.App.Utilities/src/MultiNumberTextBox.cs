using System;
using System.Linq;
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// A text box for a comma-separated list of numbers, e.g. "1, 5, 7", holding at most MaxNums
    /// of them; with AllowDash a range such as "3-6" counts as one entry.
    /// </summary>
    public class MultiNumberTextBox : TextBox
    {
        public bool AllowDash { get; set; }

        public uint MaxNums { get; set; }

        public void SetString(string numbers)
        {
            Text = numbers;
        }

        /// <summary>
        /// The entries of the text, comma-separated without spaces, e.g. " 1 ,5," gives "1,5".
        /// </summary>
        public override string ToString()
        {
            var entries = Text.Split(new[] {',', ' '}, StringSplitOptions.RemoveEmptyEntries);
            if (MaxNums > 0)
            {
                entries = entries.Take((int) MaxNums).ToArray();
            }

            return string.Join(",", entries);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Digits, separators and editing keys only; a dash only where ranges are allowed.
            e.Handled = !(char.IsDigit(e.KeyChar) || e.KeyChar == ',' || e.KeyChar == ' ' ||
                          char.IsControl(e.KeyChar) || (AllowDash && e.KeyChar == '-'));
            base.OnKeyPress(e);
        }
    }
}
