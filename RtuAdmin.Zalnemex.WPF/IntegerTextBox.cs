using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RtuAdmin.Zalnemex.WPF
{
    /// <summary>
    /// A text box that takes whole numbers only: typed or pasted text that is not digits is
    /// refused.
    /// </summary>
    public class IntegerTextBox : TextBox
    {
        private static readonly Regex Digits = new Regex("^[0-9]+$");

        public IntegerTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!Digits.IsMatch(e.Text))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        private static void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            var text = e.DataObject.GetData(typeof (string)) as string;
            if (text == null || !Digits.IsMatch(text))
            {
                e.CancelCommand();
            }
        }
    }
}
