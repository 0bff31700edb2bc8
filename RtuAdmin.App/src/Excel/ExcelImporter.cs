/*
 * Runs a spreadsheet import into an RTU from a worker thread. The file and option dialogs are run
 * on the UI thread, and the import itself runs on the calling thread. The synchronous
 * Dispatcher.Invoke block chooses the file, reads the Append or Replace mode, and builds the
 * ToolboxExcelDatabase. It wires an ExcelErrorForm as the error callback and shows a transfer
 * dialog. If either dialog is cancelled, the database is never built and nothing is imported. The
 * PreviousExcelPath setting is shared with the exporter, for both the starting folder and the
 * remembered folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Excel;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Properties;
using Settings = RtuAdmin.App.Properties.Settings;

namespace RtuAdmin.App.Excel
{
    public class ExcelImporter
    {
        private static readonly ILogger StaticLogger;

        static ExcelImporter()
        {
            StaticLogger = ZenmezoLogger.GetRootLogger("Static");
        }

        public static void Import(Rtu rtu)
        {
            // Must be called off the UI thread, because the dialogs are marshalled back with
            // Dispatcher.Invoke and ImportFromSpreadsheet then runs on this thread.
            ToolboxApplication.RootForm.AssertNotRunningInUiThread();

            if (rtu == null)
            {
                return;
            }

            try
            {
                // Append is only a placeholder; the lambda sets mode and excel, which are read
                // after Invoke returns.
                var mode = ImportMode.Append;
                ToolboxExcelDatabase excel = null;
                ToolboxApplication.RootForm.Dispatcher.Invoke((Action) (() =>
                {
                    var opener = MakeOpener(rtu);
                    if (opener.ShowDialog(ToolboxApplication.RootForm) != DialogResult.OK)
                    {
                        return;
                    }
                    var exOptions = new ExcelImportOptionsDialog(StaticLogger);
                    exOptions.ShowDialog();
                    if (exOptions.DialogResult != DialogResult.OK)
                    {
                        return;
                    }
                    mode = exOptions.Mode;
                    var path = opener.FileName;
                    Settings.Default.PreviousExcelPath = FileUtil.GetParent(opener.FileName);
                    var dlog = new SimpleFileTransferDlg(ToolboxApplication.RootForm, CG.Animation.CGAVIFileType.FileTypeSpreadsheet);
                    var errDlog = new ExcelErrorForm();
                    // Import errors are handed to the error form through this delegate.
                    var showErrors = new ToolboxExcelDatabase.ErrorDelegate(errDlog.ShowErrors);
                    excel = new ToolboxExcelDatabase(path, rtu, dlog, dlog, showErrors, StaticLogger);
                    dlog.Text = "Import to '" + rtu.Name + "' from spreadsheet '" + FileUtil.GetFilename(path) + "'";
                    dlog.Show(ToolboxApplication.RootForm);
                }));
                // excel is still null when either dialog was dismissed without OK.
                if (excel != null)
                {
                    excel.ImportFromSpreadsheet(mode);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.ErrorException("Exception while importing to RTU.", ex);
                MessageBox.Show(ex.Message);
            }
        }

        private static OpenFileDialog MakeOpener(Rtu rtu)
        {
            var opener = new OpenFileDialog();

            opener.Filter = "Excel File (*.xls)|*.xls|All files (*.*)|*.*";
            opener.FilterIndex = 1;
            var startPath = Settings.Default.PreviousExcelPath;

            // Same fallback as the exporter: the Personal folder is used when the remembered
            // folder is empty or missing.
            if (startPath == null || startPath.Length <= 0 || !Directory.Exists(startPath))
            {
                startPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            opener.InitialDirectory = startPath;
            opener.FileName = rtu.Name + ".xls";
            return opener;
        }
    }
}
