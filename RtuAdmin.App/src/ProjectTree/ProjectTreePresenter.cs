/*
 * Forwards the tree view's key presses to the given handlers in order and stops as soon as one
 * marks the event handled; a press that is already handled reaches none of them.
 */
using System.Windows.Forms;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.ProjectTree
{
    public class ProjectTreePresenter
    {
        private readonly IKeyHandler[] _keyHandlers;

        public ProjectTreePresenter(TreeView treeView, params IKeyHandler[] keyHandlers)
        {
            _keyHandlers = keyHandlers;
            treeView.KeyDown += OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            foreach (IKeyHandler handler in _keyHandlers)
            {
                if (e.Handled)
                {
                    break;
                }
                handler.OnKeyDown(e);
            }
        }
    }
}
