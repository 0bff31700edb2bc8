using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Excel;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Excel
{
    /// <summary>
    /// Asks how imported symbols meet the existing dictionary: appended as new symbols, updating
    /// the symbols of the same name, or replacing the whole dictionary.
    /// </summary>
    public class ExcelImportOptionsDialog : Form
    {
        private readonly ILogger _logger;
        private readonly RadioButton _appendRadio;
        private readonly RadioButton _replaceRadio;

        public ExcelImportOptionsDialog(ILogger logger)
        {
            _logger = logger;
            Text = "Import Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(280, 148);

            _appendRadio = new RadioButton {Text = "Append new symbols", Location = new Point(12, 12), AutoSize = true, Checked = true};
            var updateRadio = new RadioButton {Text = "Update existing symbols", Location = new Point(12, 40), AutoSize = true};
            _replaceRadio = new RadioButton {Text = "Replace all symbols", Location = new Point(12, 68), AutoSize = true};
            var okButton = new Button {Text = "OK", DialogResult = DialogResult.OK, Location = new Point(112, 112)};
            var cancelButton = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(194, 112)};
            Controls.AddRange(new Control[] {_appendRadio, updateRadio, _replaceRadio, okButton, cancelButton});
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public ImportMode Mode
        {
            get { return _appendRadio.Checked ? ImportMode.Append : _replaceRadio.Checked ? ImportMode.Replace : ImportMode.Update; }
        }
    }
}
