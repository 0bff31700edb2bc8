using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// A key typed as a row of two-digit hex boxes. Text joins the boxes with the separator, for
    /// example "00 1A ..."; setting it splits the text back on spaces or the separator.
    /// </summary>
    public class HexKeyBox : UserControl
    {
        private TextBox[] _boxes = new TextBox[0];
        private int _boxWidth = 20;
        private string _separator = " ";

        public int BoxWidth
        {
            get { return _boxWidth; }
            set
            {
                _boxWidth = value;
                LayoutBoxes();
            }
        }

        public int NumBoxes
        {
            get { return _boxes.Length; }
            set
            {
                var text = Text;
                foreach (var box in _boxes)
                {
                    Controls.Remove(box);
                    box.Dispose();
                }

                _boxes = new TextBox[value];
                for (var i = 0; i < value; i++)
                {
                    _boxes[i] = new TextBox {MaxLength = 2, CharacterCasing = CharacterCasing.Upper, Text = "00"};
                    _boxes[i].KeyPress += BoxKeyPress;
                    _boxes[i].Leave += BoxLeave;
                    Controls.Add(_boxes[i]);
                }

                LayoutBoxes();
                Text = text;
            }
        }

        public string Separator
        {
            get { return _separator; }
            set { _separator = value ?? ""; }
        }

        public override string Text
        {
            get { return string.Join(_separator, Array.ConvertAll(_boxes, b => b.Text.PadLeft(2, '0'))); }
            set
            {
                var parts = (value ?? "").Split(new[] {" ", _separator}, StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < _boxes.Length; i++)
                {
                    _boxes[i].Text = i < parts.Length ? parts[i].ToUpperInvariant() : "00";
                }
            }
        }

        private void LayoutBoxes()
        {
            for (var i = 0; i < _boxes.Length; i++)
            {
                _boxes[i].Location = new Point(i * _boxWidth, 0);
                _boxes[i].Width = _boxWidth;
            }
        }

        private static void BoxKeyPress(object sender, KeyPressEventArgs e)
        {
            // Only hex digits and editing keys reach the box.
            e.Handled = !char.IsControl(e.KeyChar) && !Uri.IsHexDigit(e.KeyChar);
        }

        private static void BoxLeave(object sender, EventArgs e)
        {
            var box = (TextBox) sender;
            int value;
            box.Text = int.TryParse(box.Text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)
                           ? value.ToString("X2")
                           : "00";
        }
    }
}
