using System.IO;
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// A path box with a browse button that picks a file (FileMode) or a folder.
    /// </summary>
    public class FileFinderControl : UserControl
    {
        private readonly TextBox _pathBox;

        public FileFinderControl()
        {
            _pathBox = new TextBox {Dock = DockStyle.Fill};
            var browseButton = new Button {Text = "...", Dock = DockStyle.Right, Width = 30};
            browseButton.Click += (sender, e) => Browse();
            Controls.Add(_pathBox);
            Controls.Add(browseButton);
        }

        public string FileFilter { get; set; }

        public bool FileMode { get; set; }

        public string Filename { get; set; }

        public string InitialDirectory { get; set; }

        public string FullPath
        {
            get { return _pathBox.Text; }
            set { _pathBox.Text = value; }
        }

        private void Browse()
        {
            if (FileMode)
            {
                using (var dialog = new OpenFileDialog {Filter = FileFilter, InitialDirectory = InitialDirectory, FileName = Filename})
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        FullPath = dialog.FileName;
                        Filename = Path.GetFileName(dialog.FileName);
                    }
                }
            }
            else
            {
                using (var dialog = new FolderBrowserDialog {SelectedPath = FullPath})
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        FullPath = dialog.SelectedPath;
                    }
                }
            }
        }
    }
}
