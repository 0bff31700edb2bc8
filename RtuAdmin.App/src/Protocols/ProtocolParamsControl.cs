using System.Drawing;
using System.Windows.Forms;

namespace RtuAdmin.App.Protocols
{
    /// <summary>
    /// Base of the protocol settings pages that are plain lists of fields: a heading line, then one
    /// labelled input per row. Subclasses add their fields and copy them back in UpdateConfig.
    /// </summary>
    public class ProtocolParamsControl : UserControl
    {
        private int _nextTop = 34;

        protected ProtocolParamsControl(string heading)
        {
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Size = new Size(385, 380);
            Controls.Add(new Label
                             {
                                 AutoSize = true, ForeColor = SystemColors.ActiveCaption, Location = new Point(10, 10),
                                 Text = heading
                             });
            Controls.Add(new Label {BorderStyle = BorderStyle.Fixed3D, Location = new Point(120, 16), Size = new Size(254, 2)});
        }

        protected NumericUpDown AddNumber(string label, decimal value, decimal min, decimal max)
        {
            var box = new NumericUpDown {Minimum = min, Maximum = max, Width = 90};
            box.Value = value < min ? min : (value > max ? max : value);
            AddRow(label, box);
            return box;
        }

        protected CheckBox AddCheck(string label, bool value)
        {
            var box = new CheckBox {Text = label, Checked = value, AutoSize = true, Location = new Point(23, _nextTop)};
            Controls.Add(box);
            _nextTop += 26;
            return box;
        }

        protected TextBox AddText(string label, string value)
        {
            var box = new TextBox {Text = value, Width = 150};
            AddRow(label, box);
            return box;
        }

        protected ComboBox AddChoice(string label, string[] choices, int selected)
        {
            var box = new ComboBox {DropDownStyle = ComboBoxStyle.DropDownList, Width = 150};
            box.Items.AddRange(choices);
            box.SelectedIndex = selected >= 0 && selected < choices.Length ? selected : 0;
            AddRow(label, box);
            return box;
        }

        private void AddRow(string label, Control box)
        {
            Controls.Add(new Label {AutoSize = true, Location = new Point(20, _nextTop + 3), Text = label});
            box.Location = new Point(250, _nextTop);
            Controls.Add(box);
            _nextTop += 26;
        }
    }
}
