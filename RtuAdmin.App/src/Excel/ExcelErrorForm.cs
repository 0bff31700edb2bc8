using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Excel;

namespace RtuAdmin.App.Excel
{
    /// <summary>
    /// Lists the symbol errors of a failed spreadsheet import.
    /// </summary>
    public class ExcelErrorForm : Form
    {
        private readonly ExcelErrorControl _errorControl;

        public ExcelErrorForm()
        {
            Text = "Spreadsheet Import Errors";
            Size = new Size(640, 400);
            StartPosition = FormStartPosition.CenterParent;
            _errorControl = new ExcelErrorControl {Dock = DockStyle.Fill};
            Controls.Add(_errorControl);
        }

        public void ShowErrors(List<ExcelSymbolError> errs)
        {
            _errorControl.Errors = errs ?? new List<ExcelSymbolError>();
            ShowDialog(ToolboxApplication.RootForm);
        }
    }
}
