/*
 * Routes application-level navigation requests onto the owning window's dispatcher. One command
 * opens context help for a topic, and the other moves the project tree selection to the backups
 * store node. Both actions are queued with BeginInvoke, so callers return before the UI changes.
 */
using System;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.ModelLayer.Commands;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    public class ApplicationNavigationController : IApplicationNavigationController
    {
        private readonly IProjectTreeView _projectTreeView;
        protected readonly ILogger Logger;
        protected readonly IOwningWindow Parent;

        public ApplicationNavigationController(IProjectTreeView projectTreeView, IOwningWindow parent, ILogger logger)
        {
            _projectTreeView = projectTreeView;
            Parent = parent;
            Logger = logger.GetChild("Navigation");

            ShowHelpCommand = new ShowHelpCommand(this);
            ShowBackupsPaneCommand = new DelegatingCommand(ShowBackupsPane);
        }

        public System.Windows.Input.ICommand ShowHelpCommand { get; private set; }
        public System.Windows.Input.ICommand ShowBackupsPaneCommand { get; private set; }

        /// <summary>
        /// Opens the User Guide.chm help file at the given topic. Parent must also be a WinForms
        /// Control, or the cast throws when the queued work runs.
        /// </summary>
        public void ShowHelp(HelpTopics topic)
        {
            Parent.Dispatcher.BeginInvoke(new Action(
                delegate { new ContextHelp(new UserGuide((System.Windows.Forms.Control)Parent, "User Guide.chm")).Show(topic); }));
        }

        private void ShowBackupsPane(object parameter)
        {
            // The command parameter is ignored; the tree always jumps to BackupsStoreNode.
            Parent.Dispatcher.BeginInvoke(new Action(
                delegate { _projectTreeView.CurrentNode = _projectTreeView.BackupsStoreNode; }));
        }
    }
}
