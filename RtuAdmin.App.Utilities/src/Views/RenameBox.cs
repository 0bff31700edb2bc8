/*
 * A text box that checks a proposed new name each time a key is released and enables or disables
 * an OK button. A name passes when it is non-empty, differs from the original ignoring case,
 * satisfies NameValidator, and is absent from a DataTable column, or from a string list when no
 * table is set. The name is checked both as typed and with spaces turned into underscores, and
 * both forms must pass. An optional error label shows why a name failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Utilities.Views
{
    [System.ComponentModel.Designer("System.Windows.Forms.Design.TextBoxDesigner, System.Design, Version=2.0.0.0, " +
                                    "Culture=neutral, " + "PublicKeyToken=b03f5f7f11d50a3a")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class RenameBox : TextBox
    {
        #region Fields

        Label _errorLabel;
        List<string> _list;
        Button _okButton;
        string _originalName;
        DataTable _table;
        string _tableColumn;
        readonly NameValidator _nameValidator;

        #endregion

        #region Constructors

        public RenameBox()
        {
            this.InitializeComponent();
            _nameValidator = new NameValidator();
        }

        #endregion

        #region Properties

        public Label ErrorLabel
        {
            get { return _errorLabel; }
            set { _errorLabel = value; }
        }

        public List<string> List
        {
            set { _list = value; }
        }

        public string NewName
        {
            // Surrounding whitespace is ignored in every check.
            get { return this.Text.Trim(); }
            set { this.Text = value; }
        }

        public Button OkButton
        {
            get { return _okButton; }
            set { _okButton = value; }
        }

        public string OriginalName
        {
            get { return _originalName; }
            set
            {
                // Also puts the original name into the text box, so editing starts from it.
                _originalName = value;
                this.NewName = _originalName;
            }
        }

        #endregion

        #region Public methods

        public void SetButtonEnabling()
        {
            // Example: with the original "Pump 1", typing "pump 1" fails because it matches
            // ignoring case. The button is disabled, but the label is cleared rather than showing
            // an error.
            var newName = NewName;
            var dbName = newName.Replace(' ', '_');
            int len = newName.Length;
            bool enable1 = this.EnableTest(newName);
            bool enable2 = this.EnableTest(dbName);
            bool enable = enable1 && enable2;

            if (_errorLabel != null)
            {
                // An empty name, or one that matches the original as typed or in underscore form,
                // clears the label even though the button stays disabled.
                if (enable || len == 0 || newName.Equals(_originalName, StringComparison.CurrentCultureIgnoreCase) ||
                    dbName.Equals(_originalName, StringComparison.CurrentCultureIgnoreCase))
                {
                    _errorLabel.Text = "";
                }
                else
                {
                    // When both forms are valid, the failure comes from uniqueness, or from having
                    // neither a table nor a list to check against.
                    if (!_nameValidator.IsValid(newName) || !_nameValidator.IsValid(dbName))
                    {
                        _errorLabel.Text = "Name has invalid characters";
                    }
                    else
                    {
                        _errorLabel.Text = "Name is either duplicate or unavailable";
                    }
                }
            }

            if (_okButton != null)
            {
                _okButton.Enabled = enable;
            }
        }

        public void SetSearchTable(DataTable table, string tableColumn)
        {
            _table = table;
            _tableColumn = tableColumn;
        }

        #endregion

        #region Methods

        bool IsUniqueInList(string name)
        {
            if (_list != null)
            {
                foreach (var s in _list)
                {
                    // Comparison ignores case under the current culture.
                    if (s.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        bool IsUniqueInTable(string name)
        {
            bool result = true;
            if (_table != null)
            {
                // Quotes are doubled so the filter literal stays intact; for example, O'Neil
                // becomes 'O''Neil'. Matching follows the table's CaseSensitive setting.
                var rows = _table.Select(_tableColumn + " = '" + name.Replace("'", "''") + "'");
                result = (rows == null) || (rows.Length == 0);
            }

            return result;
        }

        bool EnableTest(string name)
        {
            bool result = false;
            if (name.Length > 0 && (!name.Equals(_originalName, StringComparison.CurrentCultureIgnoreCase)))
            {
                if (_nameValidator.IsValid(name))
                {
                    // The table takes precedence over the list. The list is used only when the
                    // table or its column is unset, and with neither set the result is false.
                    if ((_table != null) && (_tableColumn != null))
                    {
                        result = this.IsUniqueInTable(name);
                    }
                    else if (_list != null)
                    {
                        result = this.IsUniqueInList(name);
                    }
                }
            }
            return result;
        }

        void InitializeComponent()
        {
            this.SuspendLayout();
            this.KeyUp += RenameBoxKeyUp;
            this.ResumeLayout(false);
        }

        void RenameBoxKeyUp(object sender, KeyEventArgs e)
        {
            // Re-checks the name after every key release, so the button state tracks each edit.
            this.SetButtonEnabling();
        }

        #endregion
    }
}
