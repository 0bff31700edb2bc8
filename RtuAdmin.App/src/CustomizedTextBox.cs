using System.Windows.Forms;

namespace RtuAdmin.App
{
    /// <summary>
    /// The edit box a ParamChart opens over an output value. Enter is taken as input, so it
    /// reaches the chart's key handler (which commits the entry) even inside a dialog that has an
    /// accept button.
    /// </summary>
    public class CustomizedTextBox : TextBox
    {
        /// <summary>
        /// The owning chart handles the box's keys and removes it when the entry ends.
        /// </summary>
        public CustomizedTextBox(ParamChart owner)
        {
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Enter || base.IsInputKey(keyData);
        }
    }
}
