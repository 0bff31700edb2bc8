using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;
using Win32Mapi;

using Zalnemex.Protocols.Kf.KFPackets;
using RtuAdmin.App.Excel;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Utilities;
using NLog;

namespace RtuAdmin.App
{
    /// <summary>
    /// The main application window.
    /// </summary>
    public partial class MainForm : IMainView
    {
        private void OnLoad(object sender, EventArgs e)
        {

            // Runs first so errors logged during the rest of loading already reach the status bar.
            SetupErrorLoggedNotification();

            CutThread();

            // Lets this domain resolve assemblies that the default probing cannot find, through
            // currentDomain_AssemblyResolve.
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve +=
                new ResolveEventHandler(currentDomain_AssemblyResolve);

            // Each binding links a menu or toolbar item to a command. The lambda supplies the
            // command parameter; download commands take null, while the service report takes the
            // current unit at the moment it runs.
            new ToolStripMenuItemCommandBinding(serviceReportToolStripMenuItem, Presenter.Operations.Upload.UploadServiceReportCommand,
                () => Presenter.CurrentRtu, Dispatcher, _logger);
            new ToolStripMenuItemCommandBinding(configDownloadToolbarItem, Presenter.DownloadAccessController.DownloadConfigurationCommand,
                                                () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(firmwareDownloadToolbarItem, Presenter.DownloadAccessController.DownloadFirmwareCommand,
                                                () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(logicDownloadToolbarItem, Presenter.DownloadAccessController.DownloadLogicCommand,
                                               () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(configLogicDownloadToolbarItem, Presenter.DownloadAccessController.DownloadConfigAndLogicCommand,
                                               () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(configLogicAndProjectToolbarItem, Presenter.DownloadAccessController.DownloadConfigLogicAndProjectCommand,
                                               () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(configDownloadMenuItem, Presenter.DownloadAccessController.DownloadConfigurationCommand,
                                               () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(configLogicDownloadMenuItem, Presenter.DownloadAccessController.DownloadConfigAndLogicCommand,
                                               () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(logicDownloadMenuItem, Presenter.DownloadAccessController.DownloadLogicCommand,
                                               () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(configLogicAndProjectMenuItem, Presenter.DownloadAccessController.DownloadConfigLogicAndProjectCommand,
                                               () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(firmwareDownloadMenuItem, Presenter.DownloadAccessController.DownloadFirmwareCommand,
                                                () => null, Dispatcher, _logger);

            new ToolStripMenuItemCommandBinding(isagraphMenuItem, _isagrafAccessController.OpenISaGRAFCommand,
                                                    () => null, Dispatcher, _logger);

            new ToolStripButtonCommandBinding(isagrafToolbarButton, _isagrafAccessController.OpenISaGRAFCommand, Dispatcher); 

            new ToolStripMenuItemCommandBinding(buildMenuItem, _isagrafAccessController.BuildCommand, () => null, Dispatcher, _logger); 

            new ToolStripButtonCommandBinding(buildToolbarButton, _isagrafAccessController.BuildCommand, Dispatcher); 

            new ToolStripMenuItemCommandBinding(buildAndExportToolStripMenuItem, _isagrafAccessController.BuildAndExportCommand, () => null, Dispatcher, _logger); 

            serviceReportToolStripMenuItem.ToolTipText = "Upload technical service report to send to support.";

            InitialiseBackupMenuItem();

            // The presenter is not kept in a field; it works by attaching itself to the tree view.
            new ProjectTreePresenter(treeView1, new IKeyHandler[] { _defaultKeyHandler }); 
        }

        /// <summary>
        /// Initialises the Weldetor menus.
        /// </summary>
        [Conditional("FOX")]
        private void InitialiseWeldetorMenus()
        {
            // Shown but disabled at first; the command binding is expected to enable it.
            fTAToolStripMenuItem.Visible = true;
            fTAToolStripMenuItem.Enabled = false;

            new ToolStripMenuItemCommandBinding(fTAToolStripMenuItem, Presenter.Operations.AddFtaWinformCommand,
                                                () => Presenter.CurrentProject, Dispatcher, _logger);

            addFTAToolBarItem.Visible = true;
            addFTAToolBarItem.Enabled = false;

            new ToolStripMenuItemCommandBinding(addFTAToolBarItem, Presenter.Operations.AddFtaWinformCommand,
                                                () => Presenter.CurrentProject, Dispatcher, _logger);
        }

        

        private void OpenConnectionDialog()
        {
            Presenter.Operations.ShowConnectionSettingsCommand.Execute(null);
            SetMenus();
        }

        /// <summary>
        /// Called when a MRU project selection is made.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void OpenRecentProject(object sender, EventArgs e)
        {
            var item = (ToolStripMenuItem) sender;
            string prjPath = item.Name;
            // The project is opened through the command queue at high priority and skipped if that
            // path is already open. The menu item's Name holds the project path.
            if (Presenter.IsProjectOpened(prjPath)) return;
            Presenter.CommandInvoke(() => {
                Presenter.OpenProject(prjPath, null, false);
            }, CommandQueuePriority.High);
        }

        /// <summary>
        /// Opens the status screen.
        /// </summary>
        private void OpenStatus()
        {
            // The fieldbus module branch uses CurrentRtu for its processor id, so it relies on a
            // unit being current whenever a module is selected.
            if (Presenter.CurrentModule != null)
            {
                // Fieldbus module is selected in the tree.
                Presenter.CurrentProject.Modules.OpenStatus(Presenter.CurrentRtu.ProcessorId);
            }
            else if (Presenter.CurrentRtu != null)
            {
                Presenter.CurrentRtu.OpenStatus();
            }
            else
            {
                // With no unit or module selected, the status screen is opened with no unit.
                OpenRtuStatus(null);
            }
        }

        /// <summary>
        /// Pastes a RTU.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void PasteMenuItemClick(object sender, System.EventArgs e)
        {
            PasteRtu();
        }

        /// <summary>
        /// Pastes the RTU.
        /// </summary>
        private void PasteRtu()
        {
            AssertRunningInUiThread();
            PasteRtu(CurrentNode);
        }

        /// <summary>
        /// Pastes the RTU.
        /// </summary>
        /// <param name="node">The selected node.</param>
        private void PasteRtu(TBTreeNode node)
        {
            _logger.Info("Pasting RTU to project.");
            AssertRunningInUiThread();

            // Only users with Administration permission may paste; anyone else gets no message.
            if (!Presenter.UserHasPermission(PermissionID.Administration))
                return;

            SetStatusTextWithProgress("Pasting RTU");

            // The cast assumes only units are ever put in CopyCutItem.
            var sourceRtu = (Rtu)Presenter.CopyCutItem;

            if (sourceRtu == null)
            {
                _logger.Warn("Paste without copy or cut RTU.");
                return;
            }

            // The target group and project are read now, on the UI thread, so the queued work uses
            // the node and project as they were when paste was chosen.
            int groupId = node.GroupId;
            ToolboxProject project = Presenter.CurrentProject;


            // The copy runs on the project queue. Adding the tree node is sent back to the UI
            // thread, because the tree must only be changed from there.
            Presenter.Projects.Enqueue(() =>
                                   {
                                       // A null copy means nothing was pasted, so the tree and
                                       // ISaGRAF hooks are skipped.
                                       Rtu copy = project.Copy(sourceRtu, groupId, false);

                                       if (copy != null)
                                       {
                                           Dispatcher.BeginInvoke(() => Presenter.ProjectTreeView.AddRtu(node, copy)); 

                                           IIsaGrafDataSet current = copy.IsaGraf.FindIsaDataSet(RedundancyLevel.Primary);
                                           if (current != null)
                                           {
                                               // The handler is attached before LoadState is
                                               // checked. A set that is already loaded is completed
                                               // straight away, and one still loading completes
                                               // when it raises LoadedEvent.
                                               current.LoadedEvent += CurrentIsaLoadedEvent;

                                               if (current.LoadState == LoadState.Loaded)
                                                   Presenter.OnCompleted(current);
                                           }

                                           // The secondary (redundant) data set gets the same
                                           // handling as the primary.
                                           IIsaGrafDataSet backup = copy.IsaGraf.FindIsaDataSet(RedundancyLevel.Secondary);
                                           if (backup != null)
                                           {
                                               backup.LoadedEvent += CurrentIsaLoadedEvent;

                                               if (backup.LoadState == LoadState.Loaded)
                                                   Presenter.OnCompleted(backup);
                                           }
                                       }
                                   }, CommandQueuePriority.High);
        }

        /// <summary>
        /// Currents the isa data set loaded event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void CurrentIsaLoadedEvent(object sender, EventArgs e)
        {
            // The sender is always an ISaGRAF data set, since this handler is attached only to
            // those sets.
            Presenter.OnCompleted((IIsaGrafDataSet) sender);
        }

        /// <summary>
        /// Progresses the bar timer tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ProgressBarTimerTick(object sender, EventArgs e)
        {
            // When the value sits at Maximum it wraps back to Minimum, otherwise it advances by
            // (Maximum - Minimum) / Step, so the bar loops endlessly as a busy indicator. With
            // Minimum 0, Maximum 100 and Step 10 it moves 10 per tick and goes from 100 back to 0.
            TBStatusProgress.Value +=
                TBStatusProgress.Value == TBStatusProgress.Maximum
                    ? TBStatusProgress.Minimum - TBStatusProgress.Maximum
                    : (TBStatusProgress.Maximum - TBStatusProgress.Minimum) / TBStatusProgress.Step;
            statusBarToolStrip.Refresh();
        }

        /// <summary>
        /// Called when properties edit menu item is clicked.
        /// </summary>
        private void PropertiesEditMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("Edit properties menu item clicked.");
            Presenter.CommandEnqueue(() => Dispatcher.BeginInvoke(OpenProperties), CommandQueuePriority.High);
        }

        /// <summary>
        /// Handles the Click event of the RedundancyButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void RedundancyButtonClick(object sender, EventArgs e)
        {
            if (!Presenter.UserHasPermission(PermissionID.Administration))
                return;
            ToggleRedundancy();
        }

        /// <summary>
        /// Refreshes the RTU node TEXTS inside Current project node tree.
        /// </summary>
        private void RefreshCurPrjRTUTreeNodesData()
        {
            if (this.Presenter.CurrentProject != null)
            {
                if (this.CurrentProjectNode != null)
                {
                    TBTreeNode node;
                    // The project's direct children are either groups or units; units inside
                    // groups are handled one level down, and deeper levels are not visited.
                    IEnumerator enumerator = this.CurrentProjectNode.Nodes.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            node = (TBTreeNode)enumerator.Current;
                            if (node.Data.NodeType == NavTreeNodeType.Group)
                            {
                                foreach (TBTreeNode node2 in node.Nodes)
                                {
                                    if (node2.Data.NodeType == NavTreeNodeType.RTU)
                                    {
                                        node2.Text = (node2 as RtuTreeNode).ConstructNodeText();
                                        // The node's text and its data name are both rebuilt, so
                                        // the tree display and the stored name stay the same.
                                        node2.Data.NodeName = (node2 as RtuTreeNode).ConstructNodeText();
                                    }
                                }
                            }
                            else if (node.Data.NodeType == NavTreeNodeType.RTU)
                            {
                                node.Text = (node as RtuTreeNode).ConstructNodeText();
                                node.Data.NodeName = (node as RtuTreeNode).ConstructNodeText();
                            }
                        }
                    }
                    finally
                    {
                        // The finally block disposes the enumerator in the same way a foreach loop
                        // would.
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the current work space invoker.
        /// </summary>
        private void ReloadCurrentWorkSpaceInvoker()
        {
            LoadWorkspaceCtrl((TBTreeNode)treeView1.SelectedNode);
        }

        /// <summary>
        /// Reloads the work space if selected invoker.
        /// </summary>
        /// <param name="r">The r.</param>
        private void ReloadWorkSpaceIfSelectedInvoker(Rtu r)
        {
            // The workspace reloads only when the given unit is the one currently selected.
            if ((r != null) && (Presenter.CurrentRtu != null) && (r.Equals(Presenter.CurrentRtu)))
            {
                LoadWorkspaceCtrl((TBTreeNode)treeView1.SelectedNode);
            }
        }

        /// <summary>
        /// Called when rename menu item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void RenameEditMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("Rename menu item clicked.");

            if (!Presenter.UserHasPermission(PermissionID.Administration))
                return;

            Rename();
        }

        /// <summary>
        /// Reopens the a project.
        /// </summary>
        private void ReopenProject(ToolboxProject project)
        {
            if (project != null)
            {
                _logger.Debug("Reopening project {0}.", project.Name);

                // Zero stands for no unit selected, and no unit is re-selected after reopening in
                // that case.
                int rtuId = 0;

                if (Presenter.CurrentRtu != null)
                    rtuId = Presenter.CurrentRtu.Id;

                ToolboxProject openingProject = project;
                ProjectTreeNode projectTreeNode = GetProjectNode(openingProject);

                // Remove the project from the tree so it is re-read from disk.
                if (projectTreeNode != null)
                    projectTreeNode.Remove();

                // The current unit's id is saved before the tree node is removed, so the same unit
                // can be selected again once the project is read back.
                Presenter.OpenProject(openingProject);

                if (rtuId != 0)
                    Presenter.SelectRtu(rtuId);
            }
        }

        /// <summary>
        /// Reopens the project invoked.
        /// </summary>
        /// <param name="project">The project.</param>
        private void ReopenProjectNodeInvoked(ToolboxProject project)
        {
            try
            {
                _logger.Info("Reopening project {0}.", project.Name);

                int rtuId = 0;
                if (Presenter.CurrentRtu != null)
                    rtuId = Presenter.CurrentRtu.Id;

                // The tree node is removed on the UI thread. If the project has no node, the
                // exception thrown there ends up in the catch below and is only logged.
                Dispatcher.Invoke(() =>
                {
                    ProjectTreeNode projectTreeNode = GetProjectNode(project);

                    if (projectTreeNode == null)
                    {
                        _logger.Error("Attempt to reopen project when no project open.");
                        throw new RtuAdminException();
                    }
                    
                    // Remove the project from the tree so it is re-read from disk.
                    projectTreeNode.Remove();
                });

                Presenter.OpenProject(project);
                // SelectRtu is called even when rtuId is 0.
                Presenter.SelectRtu(rtuId);
            }
            catch (Exception exception)
            {
                _logger.ErrorException("Exception reopening project.", exception);
            }
        }

        /// <summary>
        /// Resizees the toolbar button.
        /// </summary>
        /// <param name="button">The button.</param>
        private void ResizeToolbarButton(ToolStripItem button)
        {
            AssertRunningInUiThread();
            // The height is fixed at 50 only to measure the width; the button only ever grows, so
            // a label that fits now is not shrunk.
            Size preferredSize = button.GetPreferredSize(new Size(button.Width, 50));
            if (preferredSize.Width > button.Width)
            {
                button.Width = preferredSize.Width;
            }
        }

        /// <summary>
        /// Resizees the toolbar buttons.
        /// </summary>
        private void ResizeToolbarButtons()
        {
            AssertRunningInUiThread();
            ResizeToolbarButton(discoveryToolStripButton);
            ResizeToolbarButton(connectionToolbarButton);
            ResizeToolbarButton(isagrafToolbarButton);
            ResizeToolbarButton(downloadToolbarButton);
        }

        /// <summary>
        /// Restarts the RTU proc.
        /// </summary>
        /// <param name="obj">The sender.</param>
        /// <param name="e">The <see cref="KFResponseEventArgs" /> instance containing the event data.</param>
        private void RestartRTUProc(object obj, KFResponseEventArgs e)
        {
            // The response may come in on a non-UI thread, so it is handed to KfResponseProc
            // through the form's message queue.
            var d = new KfResponseProcDelegate(KfResponseProc);
            BeginInvoke(d, e);
        }

        /// <summary>
        /// Called when new RTU menu item is clicked.
        /// </summary>
        private void RtuToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("Tool strip new RTU menu item clicked.");
            NewRtu();
        }

        /// <summary>
        /// Called when save as menu item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void SaveAsToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            Presenter.SaveAsProject();
        }

        /// <summary>
        /// Called when save menu item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void SaveToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("Save toolbar button clicked.");
            Presenter.SaveProject(Presenter.CurrentProject);
        }

        /// <summary>
        /// Registers a NLog target for capturing UI notifications.
        /// </summary>
        /// <see http://nlog-project.org/wiki/MethodCall_target#Usage_example_in_C.23_:_Custom_logging_handler_via_a_static_method"/>
        private void SetupErrorLoggedNotification()
        {
            // The label and the NLog target are set up once; without this check every load would
            // add another label and another logging rule.
            if (ErrorLabel == null)
            {
                _logger.Debug("Initialising");

                ErrorLabel = new ToolStripLabel {Name = "ErrorIndicator", Alignment = ToolStripItemAlignment.Right};
                // Index 0 of the status bar is used, and right alignment places the label at the
                // far end.
                statusBarToolStrip.Items.Insert(0, ErrorLabel);
                // A single space keeps the label in the layout while there is no error to show.
                ErrorLabel.Text = " ";
                ErrorLabel.ForeColor = Color.Red;
                ErrorLabel.Font = new Font(ErrorLabel.Font, FontStyle.Bold);
                ErrorLabel.ToolTipText = "";
                ErrorLabel.Visible = true;

                // NLog calls the static NotifyErrorLogged on this type, found by its
                // assembly-qualified name, with the level and message of each entry at Error or
                // above, so errors from any logger show in the status bar label.
                var target = new NLog.Targets.MethodCallTarget
                {
                    ClassName = GetType().AssemblyQualifiedName,
                    MethodName = "NotifyErrorLogged",                    
                };
                target.Parameters.Add(new NLog.Targets.MethodCallParameter("${level}"));
                target.Parameters.Add(new NLog.Targets.MethodCallParameter("${message}"));

                var config = NLog.LogManager.Configuration;
                config.AddTarget("UIErrorMonitor", target);
                var rule = new NLog.Config.LoggingRule("*", LogLevel.Error, target);
                config.LoggingRules.Add(rule);
                // Reconfiguring applies the added target and rule to the loggers already created.
                NLog.LogManager.ReconfigExistingLoggers();
            }
        }

        /// <summary>
        /// Setup UI elements linked to the colour theme.
        /// </summary>
        private void SetupThemeControls()
        {
            // The gradient is at least 2000 pixels wide so that widening the form does not show
            // where the image ends.
            int width = Math.Max(2000, MainFormModeName.Width);
            int height = MainFormModeName.Height;

            var modeBounds = new Rectangle(0, 0, width, height);
            string colourScheme = VisualStyleInformation.ColorScheme;

            // Each known Windows visual-style colour scheme gets its own gradient; any other
            // scheme uses the system caption and desktop colours.
            switch (colourScheme)
            {
                case BLUE_THEME:
                    MainFormModeName.BackgroundImage = GetGradientImage(modeBounds,
                                                                        Color.FromArgb(89, 135, 214),
                                                                        Color.FromArgb(3, 56, 147));
                    break;

                case GREEN_THEME:
                    MainFormModeName.BackgroundImage = GetGradientImage(modeBounds,
                                                                        Color.FromArgb(175, 192, 130),
                                                                        Color.FromArgb(99, 122, 68));
                    break;

                case SILVER_THEME:
                    MainFormModeName.BackgroundImage = GetGradientImage(modeBounds,
                                                                        Color.FromArgb(168, 167, 191),
                                                                        Color.FromArgb(112, 111, 145));
                    break;

                default:
                    MainFormModeName.BackgroundImage = GetGradientImage(modeBounds,
                                                                        Color.FromKnownColor(KnownColor.InactiveCaption),
                                                                        Color.FromKnownColor(KnownColor.Desktop));
                    break;
            }

            // Turn all of the button borders off, showing the background picture for the current theme.
            wunderProjects.SetBackground(false);
            wunderDictionary.SetBackground(false);
            wunderEventLog.SetBackground(false);
            wunderMap.SetBackground(false);
            wunderCapture.SetBackground(false);

            // Turn on the border of the button for the current mode.
            switch (MainFormMode)
            {                
                case MainFormMode.ProjectView:
                    wunderProjects.SetBackground(true);
                    break;
                case MainFormMode.DictionaryView:
                    wunderDictionary.SetBackground(true);
                    break;
                case MainFormMode.EventlogView:
                    wunderEventLog.SetBackground(true);
                    break;
                case MainFormMode.MapView:
                    wunderMap.SetBackground(true);
                    break;
                case MainFormMode.CommsAnalyzer:
                    wunderCapture.SetBackground(true);
                    break;
            }
        }

        /// <summary>
        /// Shows the dictionary.
        /// </summary>
        private void ShowDictionary()
        {
            WunderButtonClicked(wunderDictionary);
        }

        /// <summary>
        /// Shows the map.
        /// </summary>
        private void ShowMap()
        {
            WunderButtonClicked(wunderMap);
        }

        /// <summary>
        /// Shows the message to the user that ISaGRAF is not installed.
        /// </summary>
        private void ShowNoIsagraf()
        {
            // The message only appears when the application is set to tell the user that ISaGRAF
            // is missing.
            if (ToolboxApplication.NotifyUserIfNoIsagraf)
            {
                string message = string.Format("ISaGRAF is not Installed.\n\n" +
                                               "{0} will open in Maintenance Mode with limited functionality.",
                                               ToolboxApplication.Brand.ApplicationName);

                ShowMessageBox(message, "Maintenance Mode", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles the Paint event of the splitContainer1Panel2 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.
        /// </param>
        private void SplitContainer1Panel2Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Called when status menu item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void StatusMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("Status menu item clicked.");
            OpenStatus();
        }

        /// <summary>
        /// Called when switch menu item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void SwitchMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("Switch menu item clicked.");
            ToggleRedundancy();
        }

        /// <summary>
        /// Called when System Theme changed event fires.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="UserPreferenceChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void SystemEventsUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Called when Windows user preferences change, so the mode gradient follows a change
            // of theme.
            SetupThemeControls();
        }

        /// <summary>
        /// Called when to email menu item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ToEmailMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("To email menu item clicked.");
            var mapObj = new Mapi();
            // An e-mail is sent only when a MAPI logon works and a project is open; either failure
            // gives the same error.
            if (mapObj.Logon(Handle) && Presenter.CurrentProject != null)
            {
                Presenter.Email(mapObj);
            } else ShowError("Unable to Send Email");
        }

        /// <summary>
        /// Called when to Excel button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ToExcelToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("To Excel menu item clicked.");
            // Nothing happens when no unit is selected.
            if (Presenter.CurrentRtu != null)
                ExcelExporter.Export(this, Presenter.CurrentRtu);
        }

        /// <summary>
        /// Called when to file menu item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ToFileMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("To file menu item clicked.");
            // The zip prompt is queued, then shown on the UI thread after earlier high-priority
            // work.
            Presenter.CommandEnqueue(() => Dispatcher.BeginInvoke(AskZipCurrentProject), CommandQueuePriority.High);
        }

        /// <summary>
        /// Toggles the developer settings.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ToggleDevToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            if (!Presenter.UserHasPermission(PermissionID.Administration))
                return;

            // The window title is rebuilt because it depends on the developer setting.
            ToolboxApplication.ShowDeveloper = !ToolboxApplication.ShowDeveloper;
            SetDeveloperSettings();
            Text = Presenter.GetTitle();
        }

        /// <summary>
        /// Toggles the maintenance settings.
        /// </summary>
        private void ToggleMaintenanceToolStripMenuItemClick(object sender, System.EventArgs e)
        {
            // This only switches the in-memory flag; it does not check whether ISaGRAF is really
            // installed.
            IsaGrafInstalled = !IsaGrafInstalled;
            SetDeveloperSettings();
        }

        /// <summary>
        /// Handles the Click event of the ToolsMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void ToolsMenuItemClick(object sender, EventArgs e)
        {
            // Menu enable states are refreshed when the Tools menu opens, so they match the
            // current selection.
            SetMenus();
        }

        /// <summary>
        /// Handles the AfterCollapse event of the TreeView1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.TreeViewEventArgs"/> instance containing the event data.
        /// </param>
        private void TreeView1AfterCollapse(object sender,
                                            System.Windows.Forms.TreeViewEventArgs e)
        {
            // Collapsing any node clears the animation images on every open project and its units.
            foreach (ToolboxProject project in Presenter.Projects)
            {
                ProjectTreeNode projectNode = GetProjectNode(project);
                if (projectNode != null)
                {
                    projectNode.ClearAnimateImage();

                    foreach (Rtu rtu in project.Rtus)
                    {
                        RtuTreeNode rtuNode = Presenter.ProjectTreeView.FindRtuNode(projectNode, rtu.Id);
                        if (rtuNode != null)
                        {
                            rtuNode.ClearAnimateImage();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the AfterLabelEdit event of the TreeView1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.NodeLabelEditEventArgs"/> instance containing the event data.
        /// </param>
        private void TreeView1AfterLabelEdit(object sender,
                                             System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            AssertRunningInUiThread();
            if (CurrentNode != null)
            {
                // The edited text is finished only once the node has left edit mode. When
                // FinishEditing returns no error, the tree's own label change is cancelled,
                // because FinishEditing has already set the text.
                if (!e.Node.IsEditing)
                {
                    treeView1.LabelEdit = true;
                    string error = CurrentNode.FinishEditing(e.Label);
                    if (error == null)
                    {
                        e.CancelEdit = true;
                    }
                }
            }

            Text = Presenter.GetTitle();
        }
        /// <summary>
        /// Handles the BeforeSelect event of the treeView1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.TreeViewCancelEventArgs"/> instance containing the event data.
        /// </param>
        private void TreeView1BeforeSelect(object sender,
                                           System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            AssertRunningInUiThread();

            // The fieldbus module selection is cleared before a new node is selected, so a module
            // does not stay current after the tree selection moves.
            if (Presenter.CurrentProject != null && Presenter.CurrentProject.Modules != null)
                Presenter.CurrentProject.Modules.SelectedModule = null;

            var tNode = (TBTreeNode) e.Node;
            if (tNode != null)
                tNode.OnSelection();
        }
        /// <summary>
        /// Drags drop over tree view 1.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.
        /// </param>
        private void TreeView1DragDrop(object sender,
                                       DragEventArgs e)
        {
            _logger.Info("Drag drop over tree view.");

            // The returned format list is not used.
            e.Data.GetFormats();

            // Files dragged in from Explorer are handed to the form's own file drop handling
            // instead of being treated as a unit move or copy.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                Form1DragDrop(sender, e);
                return;
            }

            // Bit 8 of KeyState is the Ctrl key; a drop made while Ctrl is held is treated as a
            // copy rather than a move.
            _treeDragIsCopy = ((e.KeyState & 8) != 0);

            var rtu = (Rtu)Presenter.CopyCutItem;

            // Any earlier wait for this drop is abandoned before a new one starts, so
            // FinishTreeDrop runs once for the latest drop and not once for every queued one.
            rtu.CurrentIsaDataSet.AbortWait(_treeDropThread);

            // The drop is only completed after the dragged unit's ISaGRAF data has finished
            // loading; the returned handle is kept so the next drop can abort this wait.
            _treeDropThread = rtu.IsaGraf.WaitWhileLoading(this, new MethodInvoker(FinishTreeDrop));
        }

        /// <summary>
        /// Drags over tree view 1.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.
        /// </param>
        private void TreeView1DragOver(object sender,
                                       DragEventArgs e)
        {
            AssertRunningInUiThread();
            var treeView1 = (TreeView) sender;

            // Default as no drop.
            e.Effect = DragDropEffects.None;

            // Only a dragged unit node or an accepted file allows a drop; a group node on its own
            // leaves the effect at None.
            var rtu = (RtuTreeNode) e.Data.GetData(typeof (RtuTreeNode));
            var group = (GroupTreeNode) e.Data.GetData(typeof (GroupTreeNode));

            string filename = GetDragFile(e);

            if (filename != null && !CanDragDropFile(filename))
                filename = null;

            if ((rtu != null) || (filename != null))
            {
                var screenPoint1 = new Point(e.X, e.Y);

                e.Effect = DragDropEffects.Move;

                Point point1 = treeView1.PointToClient(screenPoint1);

                // Ctrl copies.
                if ((e.KeyState & 8) != 0 || filename != null)
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    // Otherwise move.
                    e.Effect = DragDropEffects.Move;
                }

                // Auto select.
                TreeNode node1 = treeView1.GetNodeAt(point1);
                if (node1 != null)
                {
                    Type type1 = node1.GetType();
                    // The exact type is compared, so subclasses of these node types are not
                    // auto-selected while hovering.
                    if (typeof(ProjectTreeNode)== type1 || typeof(GroupTreeNode)== type1)
                        {
                            treeView1.SelectedNode = node1;
                        }
                }
            }
        }

        /// <summary>
        /// Handles the DrawNode event of the TreeView1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.DrawTreeNodeEventArgs"/> instance containing the event data.
        /// </param>
        private void TreeView1DrawNode(object sender,
                                       DrawTreeNodeEventArgs e)
        {
            var tbNode = (TBTreeNode) e.Node;
            
                tbNode.Draw(e);
        }
        /// <summary>
        /// Handles the ItemDrag event of the TreeView1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.ItemDragEventArgs"/> instance containing the event data.
        /// </param>
        private void TreeView1ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Type nodeType = e.Item.GetType();
                // Only unit nodes can be dragged. They are put in CopyCutItem, the same place copy
                // and cut use, so a drop reads them from there.
                if (nodeType.Equals(typeof(RtuTreeNode)))
                {
                    RtuTreeNode rtuNode;

                    rtuNode = (RtuTreeNode)e.Item;

                    Presenter.CopyCutItem = rtuNode.Rtu;
                    _copyCutNode = rtuNode;
                    treeView1.DoDragDrop(e.Item, DragDropEffects.All);
                }

            }
        }

        /// <summary>
        /// Trees the control click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.TreeNodeMouseClickEventArgs"/> instance containing the event data.
        /// </param>
        private void TreeView1NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _logger.Info("Project tree node left mouse click.");
                var tNode = (TBTreeNode)e.Node;
                // Clicking the node that is already selected runs its selection logic again only
                // through BeforeSelect, so it is skipped here.
                if ((tNode != null) && (tNode != treeView1.SelectedNode))
                {
                    tNode.OnSelection();
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                _logger.Info("Project tree node right mouse click.");
                // A right click selects the node so its context menu works on that node.
                treeView1.SelectedNode = e.Node;
            }
        }

        /// <summary>
        /// Called when a rtu tree node is right double clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void TreeView1NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            _logger.Debug("Project tree node mouse double click.");

            Action action = OpenProperties;
            
            // Unit nodes open the properties of the current unit; any other node uses the general
            // properties view.
            if ((e.Node is RtuTreeNode))
            {
                action = OpenPropertiesForCurrentRtu;
            }

            Presenter.CommandEnqueue(() => Dispatcher.BeginInvoke(action), CommandQueuePriority.High);
        }

        /// <summary>
        /// Updates the ISaGraf.
        /// </summary>
        private void UpdateISaGRAF()
        {
            if (!Presenter.UserHasPermission(PermissionID.Administration))
                return;

            AssertRunningInUiThread();
            // Two confirmations are needed, since the update changes the project and cannot be
            // undone.
            string message = "Update the ISaGRAF project with" + Environment.NewLine +
                             "the latest Function Block definitions?";
            DialogResult dialogResult = ShowMessageBox(message, "Update ISaGRAF", MessageBoxButtons.OKCancel,
                                                       MessageBoxIcon.Asterisk);
            if (dialogResult != DialogResult.OK)
                return;

            message = "Please make a backup of your project before proceeding with the update. The update process will change your project and is not reversible." +
                      Environment.NewLine + Environment.NewLine +
                      "Click OK to proceed with the update.";
            dialogResult = ShowMessageBox(message, "Update ISaGRAF", MessageBoxButtons.OKCancel,
                                          MessageBoxIcon.Warning);
            if (dialogResult != DialogResult.OK)
                return;

            string error;

            // With no unit selected, every unit in the project is updated, and each is selected in
            // the tree in turn. The first error stops the rest.
            if (Presenter.CurrentRtu == null)
            {
                if (Presenter.CurrentProject != null)
                {
                    foreach (Rtu rtu in Presenter.CurrentProject.Rtus)
                    {
                        treeView1.SelectedNode = Presenter.ProjectTreeView.GetRtuNode(rtu);
                        error = rtu.IsaGraf.UpdateToLatestTdb();
                        if (error != null)
                        {
                            ShowMessageBox(error, "Error Updating ISaGRAF", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                }
            }
            else
            {
                error = Presenter.CurrentRtu.IsaGraf.UpdateToLatestTdb();
                if (error != null)
                {
                    ShowMessageBox(error, "Error Updating ISaGRAF", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Called when update ISaGRAF menu item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void UpdateIsagraphMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("Update ISaGRAF menu item clicked.");
            UpdateISaGRAF();
        }

        /// <summary>
        /// Called when upload configuration menu item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void UploadConfMenuItemClick(object sender, System.EventArgs e)
        {
            _logger.Info("Upload configuration menu item clicked.");
            UploadRTUConfig();
        }
    }
}
