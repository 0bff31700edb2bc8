/*
 * Labels the help menu item with the product name, and on each click opens "User Guide.chm"
 * through ContextHelp, with the stored form as parent.
 */
using System;
using System.Windows.Forms;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Controllers
{
    internal class ContentsMenuItemController
    {
        private readonly Form _parentForm;

        public ContentsMenuItemController(ToolStripItem menuItem, Form parentForm)
        {
            _parentForm = parentForm;
            menuItem.Text = string.Format("{0} help", Application.ProductName);
            menuItem.Click += OnClick;
        }

        private void OnClick(object sender, EventArgs e)
        {
            new ContextHelp(new UserGuide(_parentForm, "User Guide.chm")).Show();
        }
    }
}
