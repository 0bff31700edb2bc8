/*
 * Runs the main window's user commands: security menu visibility, mirroring and redundancy,
 * renaming, zipping a project, restarting an RTU, status bar text and progress, and which
 * workspace control is shown for the selected tree node. Most UI changes go through Dispatcher,
 * either BeginInvoke (queued) or Invoke (waits, used for message boxes), so these methods can be
 * called from non-UI threads, while project work goes through the project's own Invoke or Enqueue.
 * Presenter supplies the current project, RTU and permission checks, and many actions return
 * silently without RtuConfigAndUpload. SetMenus merges repeated requests into one queued
 * UpdateMenus through the _updateMenusQueued flag guarded by _syncRoot.
 */
using ICSharpCode.SharpZipLib;
using NDependencyInjection.interfaces;
using NLog;
using Zalnemex.Utilities;
using RtuAdmin.App.Capture;
using RtuAdmin.App.Commands;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.Framework.Binding;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Isagraf.Views;
using RtuAdmin.App.Maps;
using RtuAdmin.App.Properties;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Security;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Views;
using RtuAdmin.App.Views;
using RtuAdmin.App.Workspaces;
using RtuAdmin.Dictionary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.Revision;
using static RtuAdmin.App.Framework.LoadState;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.KFPackets;
using RtuAdmin.App.EventLog;
using RtuAdmin.App.Migration;
using RtuAdmin.Users;

namespace RtuAdmin.App
{
    /// <summary>
    ///   Toolbox top level form
    /// </summary>
    public partial class MainForm : Form, IMainView, IOwningWindow, IRtuLoader, IProjectStateListener,
        IChangeListener<IProject, LoadState>, IChangeListener<IProject, BusyStateId>, IDisplayer,
        IChangeListener<IAccessControl>, IChangeListener<IProject>, IChangeListener<ICurrentProjectService>
    {
        void IChangeListener<IAccessControl>.OnChange(IAccessControl state)
        {
            // The New User and New Role items are shown only when the project is secured, a user
            // is logged in and that user has UserAdministration; an unsecured project or a null
            // user hides both whatever the user's permissions.
            bool showSecurityMenus = state.ProjectIsSecured && state.CurrentUser != null &&
                state.CurrentUser.HasPermission(PermissionID.UserAdministration);
            newUserToolStripMenuItem.Visible = showSecurityMenus;
            // Enabled is worked out separately from Visible, from the commands' CanExecute, so an
            // item can be enabled yet hidden; with no current project it is disabled.
            newUserToolStripMenuItem.Enabled = Presenter.CurrentProject != null &&
                Presenter.CurrentProject.Operations.AddUserCommand.CanExecute(null);
            newRoleToolStripMenuItem.Visible = showSecurityMenus;
            newRoleToolStripMenuItem.Enabled = Presenter.CurrentProject != null &&
                                               Presenter.CurrentProject.Operations.AddNewRoleCommand.CanExecute(null);
        }

        private void InitialiseBackupMenuItem()
        {
            // The separator goes after the existing Export entries, so Log Files is the last item
            // in the Export submenu.
            exportMenuItem.DropDownItems.Add(new ToolStripSeparator());

            var logFilesMenuItem = new ToolStripMenuItem("Log Files");
            exportMenuItem.DropDownItems.Add(logFilesMenuItem);
            // The binding passes null as the command parameter, so the export command must not
            // need one.
            new ToolStripMenuItemCommandBinding(logFilesMenuItem, Presenter.Operations.ExportLogFilesCommand,
                () => null, Dispatcher, _logger);

            var backupProjectMenuItem = new ToolStripMenuItem("Backup Project");
            // Inserting at the index of exportMenuItem places Backup Project directly above
            // Export, and needs exportMenuItem to already be in the File drop-down.
            fileToolStripMenuItem.DropDownItems
                .Insert(fileToolStripMenuItem.DropDownItems.IndexOf(exportMenuItem), backupProjectMenuItem);
            new ToolStripMenuItemCommandBinding(backupProjectMenuItem, Presenter.Operations.BackupProjectWinFormCommand,
                () => null, Dispatcher, _logger);
        }

        void DoMirror()
        {
            // Without RtuConfigAndUpload the request is dropped with no message.
            if (!Presenter.UserHasPermission(PermissionID.RtuConfigAndUpload))
            {
                return;
            }
            if (Presenter.CurrentRtu != null)
            {
                var msg = "";
                if (Presenter.CurrentRtu.IsMirrored)
                {
                    msg = "Mirroring is about to be turned off.";
                }
                else
                {
                    msg = "Mirroring is about to be turned on.\r\nThis will replace the secondary processor configuration.";
                }
                _logger.Info(msg);
                // The question is added after logging, so the log records only the mirroring
                // notice.
                msg = msg + "\r\n\r\nContinue?";
                DialogResult dialResult = ShowMessageBox(msg, "Mirroring Change", MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question);
                bool contin = dialResult == DialogResult.OK;

                if (contin)
                {
                    // The flag flips only on OK, and SetupMirroring then brings the menu item,
                    // toolbar button, status label and workspace in line with the new value.
                    Presenter.CurrentRtu.IsMirrored = !Presenter.CurrentRtu.IsMirrored;
                    SetupMirroring(Presenter.CurrentRtu);
                }
                // The toolbar button is set from the flag whichever button was pressed, so on
                // Cancel it shows the unchanged mirroring state again.
                mirrortoolStripButton.Checked = Presenter.CurrentRtu.IsMirrored;
            }
        }

        void OpenProject(DirectoryInfo folder)
        {
            // The project file name comes from the brand, so the folder alone picks the project;
            // the open runs through Presenter.CommandInvoke, not directly on this thread.
            Presenter.CommandInvoke(() =>
            {
                var fullName = Path.Combine(folder.FullName, ToolboxApplication.Brand.ProjectFile);
                Presenter.OpenProject(fullName);
            });
        }

        void UpdateSaveMenuItems()
        {
            // With no project open both flags are false, so every save control is disabled.
            bool notBusy = Presenter.CurrentProject != null && !UiIsBusy;
            bool saving = Presenter.CurrentProject != null && Presenter.CurrentProject.BusyState == BusyStateId.Saving;

            // Save stays disabled while the project is in the Saving busy state, even if the UI
            // itself is not busy.
            bool enableSave = notBusy && !saving;
            saveMenuItem.Enabled = enableSave;
            saveAsMenuItem.Enabled = enableSave;
            saveToolbarButton.Enabled = enableSave;
        }

        bool AreYouSure(string txt)
        {
            DialogResult result = ShowMessageBox(txt, ToolboxApplication.PROGRAMNAME, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
            // Only Yes counts as agreement; closing the box gives No here.
            return result == DialogResult.Yes;
        }

        void AskNewVariables()
        {
            // The dictionary workspace is made only when an RTU is first shown in dictionary view,
            // so before that the request does nothing.
            if (_dictionaryWorkspace != null)
                _dictionaryWorkspace.AskNewVariables();
        }

        void AskZipCurrentProject()
        {
            // This must run on the UI thread because it opens a file dialog with this form as
            // owner; with no project open nothing happens.
            AssertRunningInUiThread();
            _logger.Info("Exporting project to zip file.");
            if (Presenter.CurrentProject != null)
            {
                // A dirty project must be saved before zipping so the archive matches what is on
                // disk. The save runs on the command thread and the export goes on from there once
                // it is saved. Cancelling, or a failed save, stops the export before the file
                // dialog opens.
                if (Presenter.CurrentProject.IsDirty)
                {
                    DialogResult dResult = ShowMessageBox("The Project has to be saved.\r\nProceed?", "Save Project",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dResult == DialogResult.OK)
                    {
                        // The project is held in a local, so the save and later export act on the
                        // project that was current when the user agreed, even if another becomes
                        // current first.
                        ToolboxProject project = Presenter.CurrentProject;
                        project.Invoke(() =>
                        {
                            if (project.SynchronousSave())
                            {
                                // The export restarts on the UI thread through the dispatcher, and
                                // if the save left the project clean the second pass goes straight
                                // to the file dialog.
                                Dispatcher.BeginInvoke(AskZipCurrentProject);
                            }
                        });
                    }
                    return;
                }

                // Now zip the project
                var saveFileDialog1 = new SaveFileDialog
                {
                    Filter = "Zipped Project (*.zip)|*.zip|All files (*.*)|*.*",
                    FilterIndex = 1,
                    InitialDirectory = FileUtil.GetParent(Presenter.CurrentProject.ProjectPath),
                    FileName = Presenter.CurrentProject.ProjectDisplayName + ".zip"
                };
                // The dialog starts in the parent folder of the project path and offers the
                // project's display name with .zip.
                DialogResult rt = saveFileDialog1.ShowDialog(this);
                if (rt == DialogResult.OK)
                {
                    try
                    {
                        Presenter.CurrentProject.ZipProject(saveFileDialog1.FileName);
                    }
                    catch (Exception e)
                    {
                        // A failed compression is shown with the exception text only; it is not
                        // logged or rethrown.
                        ShowMessageBox(e.Message, "Compressing Project Failed", MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
        }

        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            var result = DialogResult.None;
            // Dispatcher.Invoke waits for the box to close, so the caller gets the user's answer
            // from any thread; the result is carried out through the captured local.
            Dispatcher.Invoke(() => result = MessageBox.Show(this, text, caption, buttons, icon));
            return result;
        }

        void CloseToolStripMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("Close clicked.");
            var project = Presenter.CurrentProject;
            // The project is captured before queuing, so the close-and-save prompt acts on the
            // project that was current when Close was clicked.
            project.Enqueue(() => Presenter.AskToSaveAndCloseProject(project));
        }

        /// <summary>
        ///   Cold Starts RTU
        /// </summary>
        private void ColdStartRtuMenuItemClick(object sender, EventArgs e)
        {
            // A cold start is RestartRTU with warmStart set to false.
            RestartRTU(false);
        }

        private void ConnectionToolsMenuItemClick(object sender, EventArgs e)
        {
            // This handler only logs the click.
            _logger.Info("Connection tools menu item clicked.");
        }

        private void CopyToClipboard()
        {
            _logger.Info("Copy clicked");
            // In comms analyzer view with its workspace visible, the analyzer copies its own
            // content, and Presenter.CopyRtu still runs afterwards, so both copies happen.
            if (MainFormMode == MainFormMode.CommsAnalyzer && _commsAnalyzerWorkspace != null && _commsAnalyzerWorkspace.Visible)
            {
                _commsAnalyzerWorkspace.CopyToClipboard();
            }
            Presenter.CopyRtu();
        }

        public void OpenRtuStatus(KFInitParams kfParams)
        {
            _logger.Info("Show RTU status.");
            // A new command is built on each call, and the current RTU is given as a getter so it
            // is read when the command runs, not when it is built.
            new ShowRtuStatusCommand(() => Presenter.CurrentRtu, Presenter.GetSystemDefinition, RtuTypes.RTU,
                Presenter.PortConfigDialogFactory, Presenter.ContextService, this, Presenter.Navigation, _lifecycle,
                Presenter.SelectByDiscoveryController, new AppConnectionSettingsFactory(), this, _logger).Execute(kfParams);
        }

        public void Paste()
        {
            // The permission check runs on the calling thread; the copy/cut check is queued to the
            // UI thread, so it sees the clipboard item as it is then.
            if (!Presenter.UserHasPermission(PermissionID.RtuConfigAndUpload))
            {
                return;
            }
            _logger.Info("Paste menu item clicked");
            Dispatcher.BeginInvoke(() =>
            {
                if (Presenter.CopyCutItem != null)
                {
                    PasteRtu();
                }
                else
                {
                    _logger.Warn("Paste RTU when no RTU selected.");
                }
            });
        }

        public void RefreshRecentOpenedProjects()
        {
            Dispatcher.BeginInvoke(() =>
            {
                // The submenu is rebuilt from settings each time, so entries are never added
                // twice.
                recentProjectsMenuItem.DropDownItems.Clear();
                Dictionary<string, DateTime> recentProjectPathList = TBSettings.GetRecentProjects();
                var i = 1;
                foreach (string projectPath in recentProjectPathList.Keys)
                {
                    // Folders that no longer exist are skipped and not numbered, so with stored
                    // paths A, B and C where B is gone, the menu shows "1 A" and "2 C".
                    if (!Directory.Exists(projectPath)) continue;
                    // The item's Name holds the full path, which is the value OpenRecentProject
                    // has to open.
                    var toolStripMenuItem = new ToolStripMenuItem(i + @" " + projectPath, null, OpenRecentProject)
                    {
                        Name = projectPath
                    };
                    recentProjectsMenuItem.DropDownItems.Add(toolStripMenuItem);
                    i++;
                }
            });
        }

        public void ReloadCurrentWorkSpaceCtrl()
        {
            // Reloads are queued only while the form is visible; calls made while it is hidden are
            // dropped.
            if (Visible) Dispatcher.BeginInvoke(ReloadCurrentWorkSpaceInvoker);
        }

        public void ReloadWorkSpaceIfSelected(IRtu rtu)
        {
            // The cast to Rtu fails for any IRtu implementation that is not an Rtu.
            if (Visible) Dispatcher.BeginInvoke(() => ReloadWorkSpaceIfSelectedInvoker((Rtu) rtu));
        }

        public void Rename()
        {
            _logger.Info("Renaming");
            AssertRunningInUiThread();
            ClearStatusText();

            if (!Presenter.UserHasPermission(PermissionID.RtuConfigAndUpload))
            {
                return;
            }
            // CurrentNode is dereferenced straight away, so a tree node must be selected.
            TBTreeNode node = CurrentNode;
            if (node.Data.NodeType == NavTreeNodeType.Group)
            {
                var groupTreeNode = (GroupTreeNode) node;
                // Group nodes rename themselves; the project and RTU path below is not used for
                // them.
                groupTreeNode.Rename();
            }
            else
            {
                ToolboxProject project = Presenter.CurrentProject;
                if (project != null)
                {
                    // The kind of rename is 1 for the project when no RTU is current, else 2 for
                    // the current RTU; 0 is never kept past the if/else.
                    var renameType = 0; // unknown
                    if (Presenter.CurrentRtu == null)
                    {
                        renameType = 1; // project
                    }
                    else
                    {
                        renameType = 2; // RTU
                    }

                    var currentName = "";
                    string newText = null;
                    switch (renameType)
                    {
                        case 1: // project
                            currentName = project.ProjectDisplayName;
                            // The dialog limits names to 64 characters and is given the names
                            // already in use, so it can reject duplicates itself.
                            newText = RenameForm.GetNewName(currentName, 64,
                                project.GetUsedProjectNames());
                            break;
                        case 2: // Loaded RTU
                            Rtu rtu = Presenter.CurrentRtu;
                            // Only a loaded RTU can be renamed; otherwise the method returns with
                            // no message.
                            if (rtu == null || rtu.LoadState != Loaded)
                            {
                                return;
                            }
                            currentName = rtu.Name;
                            newText = RenameForm.GetNewName(currentName, 64,
                                project.GetUsedRtuNames(rtu));
                            break;
                    }

                    // The comparison ignores case, so changing only the case, such as "Site A" to
                    // "site a", counts as no change and nothing is renamed.
                    if (newText.Equals(currentName, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }

                    var unique = false;
                    switch (renameType)
                    {
                        case 1: // project rename
                            // CheckProjectName gives a negative result on a clash, so zero or more
                            // means the name is free.
                            unique = Presenter.Projects.CheckProjectName(project, newText) >= 0;
                            break;
                        case 2: // rtu renamed
                            unique = project.Rtus.CheckNameIsUnique(newText);
                            break;
                    }

                    if (unique)
                    {
                        switch (renameType)
                        {
                            case 1: // project rename
                                // The new name is applied to the project, then to its tree node
                                // text and tooltip, before the project is reopened.
                                project.ProjectDisplayName = newText;
                                CurrentProjectNode.Text = newText;
                                CurrentProjectNode.UpdateToolTip();
                                ReopenProject(project);
                                break;
                            case 2: // RTU rename
                                Presenter.CurrentRtu.Name = newText;
                                RefreshCurPrjRTUTreeNodesData();
                                // The workspace is reloaded only in project and map views, where
                                // the RTU name is shown.
                                if (MainFormMode == MainFormMode.ProjectView || MainFormMode == MainFormMode.MapView)
                                {
                                    ReloadCurrentWorkSpaceCtrl();
                                }
                                SetStatusText("Renamed RTU");
                                break;
                        }
                    }
                    else
                    {
                        // A name already taken leaves everything unchanged and shows a warning.
                        var message = "\"" + newText + "\" already exists.";
                        ShowMessageBox(message, ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                }
            }
        }

        public void ReopenProjectNode(ToolboxProject project)
        {
            // The node reopen runs on the project's own thread through project.Invoke, not on the
            // caller's thread.
            project.Invoke(() => ReopenProjectNodeInvoked(project));
        }

        public void RestartRTU(bool warmStart)
        {
            // A restart needs an open project and a loaded current RTU; otherwise nothing happens
            // and CommunicatingToRTU is not touched.
            if ((Presenter.CurrentProject != null) && (Presenter.CurrentRtu != null) &&
                (Presenter.CurrentRtu.LoadState == Loaded))
            {
                // CommunicatingToRTU is true only while the restart request is being sent, and is
                // cleared at the end whether or not it worked.
                CommunicatingToRTU = true;
                _kfInit = Presenter.CurrentRtu.GetKFInitialiser(true);

                if ((_kfInit != null) && _kfInit.KFInitialized)
                {
                    SetStatusText("Restarting RTU...");
                    // The response handler is added before the request is sent, so a quick reply
                    // from the RTU still reaches RestartRTUProc.
                    _kfInit.KFProt.KFRestartRTUResponse += RestartRTUProc;
                    bool result = _kfInit.KFProt.RestartRTU(warmStart);

                    // If the request could not be sent, the handler is removed and the connection
                    // closed here; after a successful send both are left for RestartRTUProc.
                    if (!result)
                    {
                        _kfInit.KFProt.KFRestartRTUResponse -= RestartRTUProc;
                        UninitKf(_kfInit);
                        ClearStatusText();
                    }
                }
                else
                {
                    // UninitKf accepts null, so this branch also covers GetKFInitialiser returning
                    // no initialiser.
                    UninitKf(_kfInit);
                    ShowMessageBox("Connection to RTU cannot be established.", ToolboxApplication.PROGRAMNAME,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                CommunicatingToRTU = false;
            }
        }

        [UsedImplicitly]
        public void SaveRtu(string path)
        {
            if (!Presenter.UserHasPermission(PermissionID.RtuConfigAndUpload))
            {
                return;
            }
            if (Presenter.CurrentProject != null)
            {
                // The RTU is looked up by path in the current project; an unknown path or an RTU
                // that is not loaded is skipped silently.
                Rtu rtu = Presenter.CurrentProject.Rtus.FindRtu(path);

                if (rtu != null && rtu.LoadState == Loaded)
                {
                    rtu.Save();
                }
            }
        }

        public void SetMenus()
        {
            bool queued;
            // The test and set happen as one step under the lock, so when calls race only one of
            // them sees false and queues the update.
            lock (_syncRoot)
            {
                queued = _updateMenusQueued;
                _updateMenusQueued = true;
            }

            // While an update is queued, further calls only find the flag set, so for example
            // three calls in a row before UpdateMenus runs queue it once.
            if (!queued)
            {
                Dispatcher.BeginInvoke(UpdateMenus);
            }
        }

        public void SetRedundancy(RedundancyLevel redund)
        {
            // All of the work runs later on the UI thread, so the caller returns before the label
            // or workspace changes.
            Dispatcher.BeginInvoke(() =>
            {
                if (Presenter.CurrentProject != null)
                {
                    // The redundancy level is stored only when a project is open; the status
                    // label below is updated either way.
                    Presenter.CurrentProject.RedundLevel = redund;
                }

                // The same redundancy string feeds both the status label text and its tooltip.
                string redundStr = ToolboxProject.RedundString(redund);
                redundStripLabel.Text = redundStr;
                if (Presenter.CurrentProject != null)
                {
                    // The toolbar tooltip is cleared when no project is open.
                    redundancyToolbarButton.ToolTipText = RedundToolTip;
                }
                else
                {
                    redundancyToolbarButton.ToolTipText = "";
                }
                redundStripLabel.ToolTipText = @"Currently editing " + redundStr + @" processor";

                if (_workspace != null)
                {
                    // The modules workspace is refreshed in place to bold the processor now being
                    // edited, while the dictionary workspace is reloaded completely.
                    if (_workspace is ModulesWorkspace)
                    {
                        ((ModulesWorkspace) _workspace).BoldCurrentProcessor();
                        _workspace.Refresh();
                    }
                    if (_workspace is DictionaryWorkspace)
                    {
                        ReloadCurrentWorkSpaceCtrl();
                    }
                }
            });
        }

        public void SetStatusText(string txt)
        {
            // The text is logged at once on the calling thread, even though the label changes only
            // when the queued action runs.
            _logger.Info("Status bar text: {0}", txt);

            Dispatcher.BeginInvoke(() =>
            {
                TBStatusLabel.Text = txt;
                // Plain status text hides the progress bar and resets it to zero, so a later
                // progress message starts from empty.
                TBStatusProgress.Visible = false;
                TBStatusProgress.Value = 0;
                TBStatusSplitter1.Visible = false;
            });
        }

        public void SetStatusTextWithProgress(string txt)
        {
            _logger.Info("Status bar text: {0} (with progress indication)", txt);

            Dispatcher.BeginInvoke(() =>
            {
                TBStatusLabel.Text = txt;
                if (!TBStatusProgress.Visible)
                {
                    TBStatusProgress.Visible = true;
                }
                // The bar steps once per message and wraps to Minimum when it reaches Maximum, so
                // it shows activity, not real progress; for example, with step 10 and maximum 100,
                // the tenth message reaches 100 and the bar goes back to the minimum.
                TBStatusProgress.PerformStep();
                if (TBStatusProgress.Value >= TBStatusProgress.Maximum)
                {
                    TBStatusProgress.Value = TBStatusProgress.Minimum;
                }
                TBStatusSplitter1.Visible = true;
                // The status strip is repainted at once so the new text and step are shown before
                // other queued work runs.
                statusBarToolStrip.Refresh();
            });
        }

        /// <summary>
        ///   Set up the mirroring based on the Rtu flag
        /// </summary>
        public void SetupMirroring(IRtu rtu)
        {
            // Reads IsMirrored and updates the controls on the UI thread, so the method can be
            // called from any thread.
            Dispatcher.BeginInvoke(() =>
            {
                bool m = rtu.IsMirrored;
                if (mirrorMenuItem.Checked != m)
                {
                    mirrorMenuItem.Checked = m;
                }
                if (mirrortoolStripButton.Checked != m)
                {
                    mirrortoolStripButton.Checked = m;
                }
                if (m)
                {
                    // A mirrored RTU shows "Mirror" in place of a redundancy level; otherwise
                    // SetRedundancy queues its own UI update with the RTU's level.
                    redundStripLabel.Text = "Mirror";
                }
                else
                {
                    SetRedundancy(rtu.RedundLevel); // Set number of redundant processors in status bar
                }

                //  Refresh the workspace ctrl for mirror status
                if (MainFormMode == MainFormMode.ProjectView)
                {
                    // Only project view shows mirror status in its workspace, so other views are
                    // not reloaded.
                    ReloadCurrentWorkSpaceCtrl();
                }

                SetMenus(); // mirroring changed something
            });
        }

        public void ToggleRedundancy()
        {
            Rtu rtu = Presenter.CurrentRtu;
            if (rtu != null)
            {
                // Level 1 becomes level 2, and any other level, level 2 included, becomes level 1.
                if (rtu.RedundLevel == RedundancyLevel.RTU_REDUNDANT_1)
                {
                    // SetRedundancy stores the level on the current project, not on this RTU, and
                    // queues the UI update.
                    SetRedundancy(RedundancyLevel.RTU_REDUNDANT_2);
                }
                else
                {
                    SetRedundancy(RedundancyLevel.RTU_REDUNDANT_1);
                }
            }
        }

        public void UninitKf(KfInitialiser kfInit)
        {
            // A null initialiser is ignored, so callers can pass the result of GetKFInitialiser
            // without checking it.
            if (kfInit != null)
            {
                kfInit.UninitKF();
            }
        }

        public void UploadServiceReport()
        {
            try
            {
                _logger.Info("Upload service report selected.");
                // The permission check is inside the try; a missing permission returns without
                // logging anything more.
                if (!Presenter.UserHasPermission(PermissionID.RtuConfigAndUpload))
                {
                    return;
                }
                // The current RTU is passed as it is, so the command has to deal with a null RTU.
                Presenter.Operations.Upload.UploadServiceReportCommand.Execute(Presenter.CurrentRtu);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception loading RTU service report.", ex);
                // The exception is logged and then rethrown with its original stack, so callers
                // still see the failure.
                throw;
            }
        }

        public void UploadRTUConfig()
        {
            try
            {
                _logger.Info("Upload configuration selected.");
                // As with the service report, a missing permission returns silently and errors are
                // logged, then rethrown.
                if (!Presenter.UserHasPermission(PermissionID.RtuConfigAndUpload))
                {
                    return;
                }
                Presenter.Operations.Upload.UploadConfigurationCommand.Execute(Presenter.CurrentRtu);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception loading RTU configuration.", ex);
                throw;
            }
        }

        public void RemoveProjectNode(ToolboxProject project)
        {
            // Use this method to remove references to a deleted project
            Dispatcher.BeginInvoke(() =>
            {
                // The node is looked up when the queued action runs; if it is already gone,
                // nothing in the tree changes.
                ProjectTreeNode node = GetProjectNode(project);
                if (node != null)
                {
                    TreeNode selected = treeView1.SelectedNode;
                    node.Remove();
                    // When the selection was in the removed project, another open project, else the projects node, is
                    // selected, and so becomes the current one.
                    if (selected != null && selected.TreeView == null)
                    {
                        // The new selection skips projects marked deleted, and falls back to the
                        // Projects node when none is left.
                        treeView1.SelectedNode = Presenter.ProjectTreeView.ProjectsNode.Nodes.OfType<ProjectTreeNode>().FirstOrDefault(x => !x.Data.Project.Deleted) ??
                                                 Presenter.ProjectTreeView.ProjectsNode;
                    }
                }
            });
            // Deleted is set at once on the calling thread, before the queued tree removal runs,
            // so the selection filter above already sees this project as deleted.
            project.Deleted = true;
        }

        public void SetDeveloperSettings()
        {
            // When developer features are hidden and the map workspace is showing, the form
            // switches to the projects view, unless the user lacks RtuConfigAndUpload, which also
            // skips the tree resize below.
            if (!ToolboxApplication.ShowDeveloper && _workspace == _gmapWorkspace)
            {
                if (!Presenter.UserHasPermission(PermissionID.RtuConfigAndUpload))
                {
                    return;
                }
                WunderButtonClicked(wunderProjects);
            }

            // The tree is sized to end where the projects button starts; for example, with the
            // button at 500 and the tree at 40 the tree gets a height of 460.
            int h = wunderProjects.Top - treeView1.Top;
            treeView1.Height = h;
        }

        public void SelectRtuId(int id)
        {
            // An id of 0, or no current project node, leaves the selection unchanged.
            if (id != 0 && CurrentProjectNode != null)
            {
                treeView1.Select();
                RtuTreeNode node = Presenter.ProjectTreeView.FindRtuNode(CurrentProjectNode, id);
                if (node != null)
                {
                    treeView1.SelectedNode = node;
                }
                else
                {
                    // An RTU id not found in the current project selects the project node instead.
                    treeView1.SelectedNode = CurrentProjectNode;
                }
            }
        }

        public void LoadWorkspaceCtrl(TBTreeNode selectedTreeNode)
        {
            try
            {
                // The old control is kept so that, once a new one is installed, it can be hidden
                // and possibly disposed below.
                UserControl oldControl = null;
                if (_workspace != null)
                {
                    oldControl = _workspace;
                }

                TreeNodeData nodeData = selectedTreeNode.Data;
                UserControl newControl = null;

                switch (nodeData.NodeType)
                {
                    case NavTreeNodeType.SeFTA:
                        // Some node types are shown through Show helper methods, which leave
                        // newControl null and install their own panes.
                        ShowSeFTAPane(selectedTreeNode);
                        break;
                    case NavTreeNodeType.Backups:
                        ShowBackupsPane();
                        break;
                    case NavTreeNodeType.Security:
                        // A new security pane is built each time, using the current project's
                        // authentication and operations, so a project must be open.
                        newControl = new SecurityPane(Presenter.ContextService,
                            Presenter.CurrentProject.Authentication, Presenter.Navigation, this,
                            Presenter.CurrentProject, Presenter.CurrentProject.Operations,
                            Presenter.PreSaveBroadcaster, _logger);
                        InstallWorkspace(newControl);
                        break;
                    case NavTreeNodeType.Users:
                        ShowUsersPane();
                        break;
                    case NavTreeNodeType.User:
                        ShowUserDetailsPane(selectedTreeNode);
                        break;
                    case NavTreeNodeType.Roles:
                        ShowRolesPane();
                        break;
                    case NavTreeNodeType.Role:
                        ShowRoleDetailsPane(selectedTreeNode);
                        break;
                    case NavTreeNodeType.Root:
                        newControl = new WelcomeWorkspace();
                        InstallWorkspace(newControl);
                        break;
                    case NavTreeNodeType.Project:
                        switch (MainFormMode)
                        {
                            case MainFormMode.ProjectView:
                                // In project view each selection gets a new RtuWorkspace, while
                                // map view reuses the single _gmapWorkspace and other views show
                                // the welcome page.
                                newControl = new RtuWorkspace(Presenter.Projects, _defaultKeyHandler, Presenter.CurrentProjectAccessControlService, _logger);
                                break;
                            case MainFormMode.MapView:
                                newControl = _gmapWorkspace;
                                break;
                            default:
                                newControl = new WelcomeWorkspace();
                                break;
                        }
                        InstallWorkspace(newControl);
                        break;
                    case NavTreeNodeType.Group:
                        switch (MainFormMode)
                        {
                            case MainFormMode.ProjectView:
                                newControl = new GroupViewCtrl(selectedTreeNode.Data, Presenter.Projects, _defaultKeyHandler,
                                    Presenter.CurrentProjectAccessControlService);
                                break;
                            case MainFormMode.MapView:
                                newControl = _gmapWorkspace;
                                break;
                            default:
                                newControl = new WelcomeWorkspace();
                                break;
                        }
                        InstallWorkspace(newControl);
                        break;
                    case NavTreeNodeType.RTU:
                        // RTU nodes need a current RTU; without one the change is only logged at
                        // debug level and the old workspace stays.
                        if (Presenter.CurrentRtu != null)
                        {
                            switch (MainFormMode)
                            {
                                case MainFormMode.ProjectView:
                                    newControl = new ModulesWorkspace(Presenter.CurrentRtu, Presenter.Projects, _defaultKeyHandler, Presenter.CurrentProjectAccessControlService, _logger);
                                    InstallWorkspace(newControl);
                                    break;
                                case MainFormMode.DictionaryView:
                                    // Clearing the current module and rebuilding the module data
                                    // table happen before the dictionary workspace is made or
                                    // re-initialised.
                                    Presenter.CurrentModule = null;
                                    Presenter.CurrentRtu.GetModuleDataTable(); // may have changed so always update
                                    // The dictionary workspace is made once and then
                                    // re-initialised for each new RTU, so it survives view
                                    // changes.
                                    if (_dictionaryWorkspace == null)
                                    {
                                        _dictionaryWorkspace = new DictionaryWorkspace(Presenter.CurrentRtu,
                                            Presenter.CurrentRtu.CurrentIsaDataSet, _testMode,
                                            Presenter.DictionaryChangeBroadcaster, _logger);
                                    }
                                    else
                                    {
                                        _dictionaryWorkspace.Init(Presenter.CurrentRtu,
                                            Presenter.CurrentRtu.CurrentIsaDataSet, Presenter.CurrentProjectAccessControlService);
                                    }
                                    InstallWorkspace(_dictionaryWorkspace);
                                    break;
                                case MainFormMode.EventlogView:
                                    // Update selected RTU, display on if not already open
                                    var newRtu = true;

                                    // The check uses the exact type, so only a workspace whose
                                    // type is exactly EventWorkspace is reused.
                                    if (_workspace != null && _workspace.GetType().Equals(typeof(EventWorkspace)))
                                    {
                                        // If visible then check to see if same RTU was clicked
                                        var evWnd = (EventWorkspace) _workspace;
                                        // The double negative means the RTUs have the same number,
                                        // in which case the open event workspace is kept as it is.
                                        if (!(evWnd.RTU.Number != Presenter.CurrentRtu.Number))
                                        {
                                            newRtu = false; // Don't create a new event window if previous RTU ID match
                                        }
                                    }

                                    if (newRtu)
                                    {
                                        newControl = new EventWorkspace(this, selectedTreeNode, Presenter.CurrentProjectAccessControlService, _logger);
                                        InstallWorkspace(newControl);
                                    }
                                    break;
                                case MainFormMode.MapView:
                                    // The map and comms analyzer workspaces are single reused
                                    // instances, installed first and then pointed at the current
                                    // project or RTU.
                                    InstallWorkspace(_gmapWorkspace);
                                    _gmapWorkspace.SetProjectAndRtu(Presenter.CurrentProject, Presenter.CurrentRtu);
                                    break;
                                case MainFormMode.CommsAnalyzer:
                                    InstallWorkspace(_commsAnalyzerWorkspace);
                                    _commsAnalyzerWorkspace.Setup(Presenter.CurrentRtu, Presenter.CurrentRtu.ProcessorId);
                                    break;
                            }
                        }
                        else
                        {
                            _logger.Debug("Null RTU?");
                        }
                        break;
                }

                // Cleanup is skipped when no control was shown before or when the same control is
                // still installed, such as the reused map or an unchanged event view.
                if (oldControl != null && oldControl != _workspace)
                {
                    oldControl.Visible = false;
                    // The reused workspace types, compared by exact type, are only hidden and
                    // never disposed, so they can be installed again.
                    if (oldControl != _workspace &&
                        oldControl.GetType() != typeof(DictionaryWorkspace) &&
                        oldControl.GetType() != typeof(GMapWorkspace) &&
                        oldControl.GetType() != typeof(CommsAnalyzerWorkspace) &&
                        oldControl.GetType() != typeof(BackupsPane))
                    {
                        oldControl.Dispose();
                    }
                }

                splitContainer1.Panel2.Refresh(); // Clears old redundant info

                // These steps run after every switch, including when the same control was kept, so
                // the node's context menu and the main menus follow the selection.
                selectedTreeNode.Expand();
                selectedTreeNode.MakeContextMenuStrip();
                SetMenus(); // Old tabs and new tab may have different right click Menu's
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so an exception also skips the expand, context
                // menu and menu update above.
                _logger.ErrorException("Exception loading workspace.", e);
            }
        }

        public void ReloadWorkSpaceIfIsaSelectedInvoker(IIsaGrafDataSet isa)
        {
            // The dataset is compared by reference, so a reload happens only when the changed
            // dataset is the current RTU's own instance.
            if ((Presenter.CurrentRtu != null) && (Presenter.CurrentRtu.CurrentIsaDataSet == isa))
            {
                // The selected node is cast to TBTreeNode and reloaded through LoadWorkspaceCtrl
                // as if it had just been picked.
                LoadWorkspaceCtrl((TBTreeNode) treeView1.SelectedNode);
            }
        }

        [ExcludeFromCodeCoverage]
        public void AssertRunningInUiThread()
        {
            // Two checks must pass: the form's InvokeRequired, and the program-wide UI thread
            // check after it.
            if (InvokeRequired)
            {
                throw new RtuAdminException("UI thread required");
            }
            RtuAdminProgram.AssertIsRunningInUiThread();
        }

        [ExcludeFromCodeCoverage]
        public void AssertNotRunningInUiThread()
        {
            // The reverse of AssertRunningInUiThread: being on the form's UI thread throws before
            // the program-wide check runs.
            if (!InvokeRequired)
            {
                throw new RtuAdminException("Is running in UI thread");
            }
            RtuAdminProgram.AssertIsNotRunningInUiThread();
        }

        internal void Locate()
        {
            // Only a loaded current RTU can be located; otherwise the view does not change.
            if ((Presenter.CurrentRtu != null) && (Presenter.CurrentRtu.LoadState == Loaded))
            {
                ShowMap();
                // Going to the RTU is queued on the UI thread instead of run inline after ShowMap.
                Dispatcher.BeginInvoke(GotoCurrentRtuOnMap);
            }
        }

        internal void WunderButtonClicked(WunderButton wunderButton)
        {
            AssertRunningInUiThread();
            // The mode and text come from the button, and the button is highlighted only after the
            // switch returns without throwing.
            WunderButtonClicked(wunderButton.Mode, wunderButton.WunderText);

            wunderButton.SetBackground(true);
        }

        /// <summary>
        ///   Identifies whether an item can be deleted by the user or not. Not all items displayed in the menu are groups
        ///   or projects, some nodes exist for example, to represent a sub-function or project setting. These should not be
        ///   able to be deleted.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool IsDeletable(object item)
        {
            // Users and roles can be deleted unless marked permanent, SeFTA items always can, and
            // anything else, including null, cannot; the user check comes first, so it decides for
            // an item that is also a role.
            var user = item as IUserModel;

            if (user != null)
            {
                return !user.IsPermanent;
            }
            var role = item as IRoleModel;
            if (role != null)
            {
                return !role.IsPermanent;
            }
            var seFta = item as ISeFtaModel;
            if (seFta != null)
            {
                return true;
            }
            return false;
        }
    }
}
