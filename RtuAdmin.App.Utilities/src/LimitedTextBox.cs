using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// A text box that takes only the characters in AllowedChars (plus editing keys); with
    /// AllowedChars empty it takes any.
    /// </summary>
    public class LimitedTextBox : TextBox
    {
        public string AllowedChars { get; set; }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            e.Handled = !string.IsNullOrEmpty(AllowedChars) && !char.IsControl(e.KeyChar) && AllowedChars.IndexOf(e.KeyChar) < 0;
            base.OnKeyPress(e);
        }
    }
}
