/*
 * Asks the user for a target .xls file and exports an RTU's symbols to it through
 * ToolboxExcelDatabase, showing a transfer dialog while the export runs. MakeSaver starts the
 * dialog in the folder remembered in the shared PreviousExcelPath setting, and Export updates that
 * setting after a confirmed choice. A failure is logged, shown in a message box, and closes the
 * transfer dialog if it is showing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Properties;
using Settings = RtuAdmin.App.Properties.Settings;

namespace RtuAdmin.App.Excel
{
    public class ExcelExporter
    {
        private static readonly ILogger _staticLogger = ZenmezoLogger.GetRootLogger("Static.Excel");

        public static void Export(IOwningWindow parentView, Rtu rtu)
        {
            if (rtu == null)
            {
                return;
            }
            var dlog = new SimpleFileTransferDlg(parentView, CG.Animation.CGAVIFileType.FileTypeSpreadsheet);
            try
            {
                var saver = MakeSaver(rtu);
                if (saver.ShowDialog(ToolboxApplication.RootForm) == DialogResult.OK)
                {
                    var path = saver.FileName;
                    // Stores the chosen file's parent folder so the next import or export dialog
                    // opens there.
                    Settings.Default.PreviousExcelPath = global::Zalnemex.Utilities.FileUtil.GetParent(saver.FileName);
                    // The transfer dialog is passed in two parameter positions and no error
                    // callback is given.
                    var xls = new ToolboxExcelDatabase(path, rtu, dlog, dlog, null, _staticLogger);
                    dlog.Text = "Export " + rtu.Name + " to Excel spreadsheet";
                    dlog.Show(ToolboxApplication.RootForm);
                    xls.ExportToSpreadsheet();
                }
            }
            catch (Exception ex)
            {
                _staticLogger.ErrorException("Exception while exporting.", ex);
                MessageBox.Show(ex.Message, "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                if (dlog.Visible)
                {
                    dlog.Close();
                }
            }
        }

        private static SaveFileDialog MakeSaver(Rtu rtu)
        {
            var saver = new SaveFileDialog();

            saver.Filter = "Excel File (*.xls)|*.xls|All files (*.*)|*.*";
            saver.FilterIndex = 1;
            var startPath = Settings.Default.PreviousExcelPath;

            // Falls back to the user's Personal folder when no folder was remembered or the
            // remembered one no longer exists.
            if (startPath == null || startPath.Length <= 0 || !Directory.Exists(startPath))
            {
                startPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            saver.InitialDirectory = startPath;
            saver.FileName = rtu.Name + ".xls";
            return saver;
        }
    }
}
