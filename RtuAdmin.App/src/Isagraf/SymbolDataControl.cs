using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Isagraf
{
    /// <summary>
    /// Entry of a symbol's initial value in the form its data type takes: a check box for BOOL
    /// (stored as "True" or "False", as IsaGrafSymbol.BoolValue writes it), otherwise text.
    /// </summary>
    public class SymbolDataControl : UserControl
    {
        private readonly CheckBox _boolCheck;
        private readonly TextBox _valueText;
        private int _refDefType;

        public SymbolDataControl()
        {
            _valueText = new TextBox {Dock = DockStyle.Fill};
            _boolCheck = new CheckBox {Dock = DockStyle.Fill, Visible = false};
            Controls.Add(_valueText);
            Controls.Add(_boolCheck);
            Size = new Size(120, 20);
        }

        public int RefDefType
        {
            get { return _refDefType; }
            set
            {
                var val = Val;
                _refDefType = value;
                _boolCheck.Visible = IsBool;
                _valueText.Visible = !IsBool;
                Val = val;
            }
        }

        public string Val
        {
            get { return IsBool ? _boolCheck.Checked.ToString() : _valueText.Text; }
            set
            {
                var text = value ?? "";
                bool flag;
                _boolCheck.Checked = bool.TryParse(text, out flag) ? flag : text.Trim() == "1";
                _valueText.Text = text;
            }
        }

        private bool IsBool
        {
            get { return _refDefType == (int) DataType.Bool; }
        }
    }
}
