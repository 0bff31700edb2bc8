// Stand-in for WPF's file dialogs (Microsoft.Win32 in PresentationFramework), for the log export of
// the File menu: the WPF dialog wraps the common file dialog, so this one hands its settings to the
// Windows Forms save dialog and shows that. The default extension is added here, as WPF does: Mono's
// dialog would take the last part of the filter's pattern instead (".logs" for "*.app.logs").
using System.IO;
using System.Windows.Forms;

namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        public bool? ShowDialog()
        {
            return RunDialog();
        }

        protected abstract bool? RunDialog();
    }

    public abstract class FileDialog : CommonDialog
    {
        public bool AddExtension { get; set; } = true;
        public bool CheckFileExists { get; set; }
        public bool CheckPathExists { get; set; } = true;
        public string DefaultExt { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string Filter { get; set; } = string.Empty;
        public string InitialDirectory { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
    }

    public class SaveFileDialog : FileDialog
    {
        public bool OverwritePrompt { get; set; } = true;

        protected override bool? RunDialog()
        {
            using (var dialog = new System.Windows.Forms.SaveFileDialog
            {
                AddExtension = false,
                CheckFileExists = CheckFileExists,
                CheckPathExists = CheckPathExists,
                DefaultExt = DefaultExt,
                FileName = FileName,
                Filter = Filter,
                InitialDirectory = InitialDirectory,
                Title = Title,
                OverwritePrompt = OverwritePrompt
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                FileName = dialog.FileName;
                if (AddExtension && !Path.HasExtension(FileName) && DefaultExt.Length > 0)
                {
                    FileName += "." + DefaultExt.TrimStart('.');
                }
                return true;
            }
        }
    }
}
