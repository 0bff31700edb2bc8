/*
 * Makes a menu item whose caption names the running product and whose click opens the
 * application's log folder.
 */
using System.Diagnostics;
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Controllers
{
    class ShowLogFilesMenuItemController
    {
        public ShowLogFilesMenuItemController(ToolStripMenuItem menuItem)
        {
            menuItem.Text = string.Format("Show {0} log files", Application.ProductName);
            menuItem.Click += OnClick;
        }

        private void OnClick(object sender, System.EventArgs e)
        {
            // Handing a folder path to Process.Start lets the shell open it in the file browser.
            Process.Start(new ApplicationFolders().LogFolder);
        }
    }
}
