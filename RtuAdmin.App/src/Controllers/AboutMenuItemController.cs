/*
 * Labels a menu item "About" plus the product name, and opens a new About form on every click.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Views;
using System;
using System.Windows.Forms;

namespace RtuAdmin.App.Controllers
{
    internal class AboutMenuItemController
    {
        public AboutMenuItemController(ToolStripItem menuItem)
        {
            menuItem.Text = string.Format("About {0}", Application.ProductName);
            menuItem.Click += OnClick;
        }

        private void OnClick(object sender, EventArgs e)
        {
            var dialog = new AboutForm();
            // Show is modeless, so each click opens another window.
            dialog.Show();
        }
    }
}
