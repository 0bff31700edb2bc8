/*
 * Handles the main window's start-up and most of its menu, toolbar and tree actions. Start-up
 * restores the saved window state, builds the tree image list, wires menus and controllers, and
 * loads the projects workspace. Most handlers first check a permission through
 * Presenter.UserHasPermission, then hand the work to the Presenter, the current project or a
 * dispatcher queue. Panes are swapped into the right-hand panel through InstallWorkspace, which
 * tracks the one visible pane in _workspace. Closing shuts down IsaGraf, comms analysis, the Kf
 * link and UDP, then asks the Presenter whether the application may actually close.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.CompilerServices;

using CG.Animation;
using Microsoft.Win32;
using NDependencyInjection.interfaces;
using Zalnemex.Protocols.Kf;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.Kingfisher.Udp;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;


using RtuAdmin.App.Capture;
using RtuAdmin.App.Controllers;
using RtuAdmin.App.Excel;
using RtuAdmin.App.Framework.ModelLayer.Help;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.ProtocolDrivers;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Isagraf.Views;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Properties;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.Revision;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Security;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Views;
using RtuAdmin.App.Workspaces;
using RtuAdmin.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.Framework.Protocols.SSH;
using RtuAdmin.Users;

using Point = System.Drawing.Point;
using RtuAdmin.PortPassThrus;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.ProtocolDrivers;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App
{
    public partial class MainForm : Form, IMainView, IRtuLoader
    {
        #region App Lifecycle

        /// <summary>
        /// Runs once to set up the form. Settings and screen checks come first. Presenter.Projects
        /// is created and its temp folders cleared before the projects node is loaded into the
        /// workspace.
        /// </summary>
        private void CustomInitialize()
        {
            UiIsBusy = false;

            // Load saved window size and location
            Size winSize = Properties.Settings.Default.WindowSize;
            Point winLoc = Properties.Settings.Default.WindowLocation;
            // The saved WindowState is always applied. The saved size and location are applied
            // only when the location check below passes.
            WindowState = Properties.Settings.Default.WindowsState;

            // Add EventHandlers to Menu items

            newUserToolStripMenuItem.Visible = false;
            newUserToolStripMenuItem.Click += OnAddUserMenuItemClicked;

            newRoleToolStripMenuItem.Visible = false;
            newRoleToolStripMenuItem.Click += OnAddRoleMenuItemClicked;

            // Looks for a screen whose working area contains the saved top-left point. If a
            // monitor has been removed and the point now lies off every screen, the form keeps its
            // designer position and size.
            var screens = Screen.AllScreens;
            var isLocOk = false;

            foreach (var screen in screens)
            {
                if (screen.WorkingArea.Contains(winLoc))
                {
                    isLocOk = true;
                }
            }

            if (isLocOk) // Check saved Loc is on Screens
            {
                Location = winLoc;
                // Windows Forms honours Location only when StartPosition is Manual, so this must
                // be set alongside it.
                StartPosition = FormStartPosition.Manual;
                Size = winSize;
            }

            // The collection receives this form, the current project service and the logger. It
            // must exist before DeleteAllTempFolders and the later tree loading use it.
            Presenter.Projects = new ProjectCollection(this, Presenter.CurrentProjectService, _logger);
            Presenter.Projects.DeleteAllTempFolders();
            // Kept in a property because the warning check near the end of this method reads it.
            IsaGrafInstalled = IsaGrafPropi.IsIsaGrafInstalled();
            
            // The order of these Add calls fixes each image's index, as the trailing numbers note.
            // Inserting an image earlier shifts every later index.
            treeNodeImageList.Images.Add(Resources.myprojects); // 0
            treeNodeImageList.Images.Add(Resources.project); // 1
            treeNodeImageList.Images.Add(Resources.group); // 2
            treeNodeImageList.Images.Add(Resources.rack); // 3
            treeNodeImageList.Images.Add(Resources.g30); // 4

            // Rebuild the rack icons to include the red, yellow and green status circles
            MakeImageCircles(Resources.rackIcon); // 5 through 10 in every treeNodeImageList
            MakeImageCircles(Resources.g30Icon); // 11 through 16 in every treeNodeImageList

            treeNodeImageList.Images.Add(Resources.locked); // 17
            treeNodeImageList.Images.Add(Resources.unlocked); // 18
            treeNodeImageList.Images.Add(Resources.Users); // 19
            treeNodeImageList.Images.Add(Resources.person_32x32); // 20
            treeNodeImageList.Images.Add(Resources.Database_16x16); // 21
            treeNodeImageList.Images.Add(Resources.FTAIcon); // 22

            // The status label starts in the offline state until a connection changes it.
            onlineLabel.Text = "Not Connected";
            onlineLabel.Image = Resources.off16_16;
            wunderProjects.SetBackground(true, true);

            SetupThemeControls();

            // Re-applies look-and-feel through SystemEventsUserPreferenceChanged when Windows user
            // preferences change.
            SystemEvents.UserPreferenceChanged += SystemEventsUserPreferenceChanged;

            // The menu text includes the brand's MC30 name instead of a fixed product string.
            downloadMC30FirmwareToolStripMenuItem.Text = "Download " + ToolboxApplication.Brand.Mc30 + " Firmware";

            ResizeToolbarButtons();
            RefreshRecentOpenedProjects();

            LoadWorkspaceCtrl(Presenter.ProjectTreeView.ProjectsNode);
            Presenter.CopyCutItem = null;
            SetDeveloperSettings();

            // The warning is queued with BeginInvoke, so it appears after initialisation returns
            // rather than interrupting it.
            if (!IsaGrafInstalled)
            {
                Dispatcher.BeginInvoke(new Action(ShowNoIsagraf));
            }

            // These three controllers are created with their menu items and are not kept in
            // fields. Only the connection settings controller is stored.
            new ContentsMenuItemController(contentsMenuItem, this);
            new ShowLogFilesMenuItemController(showLogFilesToolStripMenuItem);
            new AboutMenuItemController(aboutMenuItem);

            // One controller serves the connection toolbar button, split button and menu item. Its
            // text formatter reads the same Presenter.
            _showConnectionSettingsController = new ShowConnectionSettingsController(connectionToolbarButton, connectionToolbarSplitButton, connectionMenuItem, Presenter, new ConnectionCommandTextFormatter(Presenter), _logger);
        }

        #endregion

        #region 

        /// <summary>
        /// Wired to the new-role item, which starts hidden. It runs the current project's command
        /// with a null parameter, so a current project must exist when the item is shown.
        /// </summary>
        private void OnAddRoleMenuItemClicked(object sender, EventArgs e)
        {
            Presenter.CurrentProject.Operations.AddNewRoleCommand.Execute(null);
        }

        /// <summary>
        /// Same pattern as the role handler, using the project's AddUserCommand.
        /// </summary>
        private void OnAddUserMenuItemClicked(object sender, EventArgs e)
        {
            Presenter.CurrentProject.Operations.AddUserCommand.Execute(null);
        }

        /// <summary>
        /// Cutting needs the equipment-configuration modify permission. Without it the click does
        /// nothing.
        /// </summary>
        private void OnCutMenuItemClicked(object sender, EventArgs e)
        {
            if (!Presenter.UserHasPermission(PermissionID.DDM_EquipmentConfigModify))
                return;

            CutToClipboard();
        }

        /// <summary>
        /// Stores in Presenter.CutProject a temporary project whose name starts with "cut ". This
        /// form is passed both as the view and as the IRtuLoader. The null listeners mean no change
        /// or state notifications come from it.
        /// </summary>
        private void CutThread()
        {
            Presenter.CutProject = ProjectCollection.CreateNewTempProject("cut ", 
                Presenter.DictionaryChangeBroadcaster, 
                Presenter.PortConfigDialogFactory, 
                Presenter.ContextService,
                Presenter.BackupService,
                this, 
                Presenter.Navigation,
                Presenter.GetSystemDefinition,
                Presenter.SelectByDiscoveryController,
                this, // IRtuLoader
                new NullChangeListener<IProject>(),
                new NullProjectStateListener());
        }

        /// <summary>
        /// Only logs the cut; Presenter.CutRtu does the actual work.
        /// </summary>
        private void CutToClipboard()
        {
            _logger.Info("Cut menu item clicked");

            Presenter.CutRtu();
        }

        /// <summary>
        /// Must run on the UI thread. After the permission check it switches capture off, even when
        /// nothing ends up deleted.
        /// </summary>
        private void Delete()
        {
            _logger.Info("Delete command invoked");
            AssertRunningInUiThread();
            ClearStatusText();

            if (!Presenter.UserHasPermission(PermissionID.DDM_EquipmentConfigModify))
                return;

            Capturing = false;

            // When the dictionary pane is showing and its grid has focus, only the selected rows
            // are deleted and the tree selection is ignored.
            if (_workspace.Equals(DictionaryCtrl) && DictionaryCtrl.DictionaryTable.GridFocused)
            {
                DictionaryCtrl.DictionaryTable.DeleteSelectedRows();
                return;
            }

            var nodeType = CurrentNode.Data.NodeType;

            // Only groups ask for confirmation here. The other branches leave any prompting to the
            // Presenter.
            if (nodeType == NavTreeNodeType.Group)
            {
                if (AreYouSure("Delete Group \"" + CurrentNode.Name + "\"?"))
                {
                    ((GroupTreeNode)CurrentNode).Delete();
                }
            }
            else if (nodeType == NavTreeNodeType.RTU)
            {
                // A selected module takes precedence over its RTU, so with a module selected only
                // the module is deleted.
                if (Presenter.CurrentModule != null)
                {
                    Presenter.DeleteModule();
                }
                else if (Presenter.CurrentRtu != null)
                {
                    Presenter.DeleteRtu();
                }
            }
            else if ((nodeType == NavTreeNodeType.Project) && (Presenter.CurrentProject != null))
            {
                Presenter.DeleteModels();
            }
            else if (nodeType == NavTreeNodeType.User || 
                    nodeType == NavTreeNodeType.Role ||
                    nodeType == NavTreeNodeType.SeFTA)
            {
                Presenter.DeleteModels();
            }
        }

        /// <summary>
        /// Wraps the single permission in an array and returns the authentication service's answer
        /// for it.
        /// </summary>
        private bool ApplicationUserHasPermission(PermissionID soughtPermission)
        {
            return Presenter.ApplicationAuthenticationService.NotifyIfUserMayPerformOperation(new [] { soughtPermission });
        }

        private void DeleteMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("Delete menu item clicked.");
            Delete();
        }

        private void DiscoveryButtonClick(object sender, EventArgs e)
        {
            _logger.Info("Discovery toolbar button clicked.");
            DoDiscovery();
        }

        private void DiscoveryMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("Discovery menu item clicked.");
            DoDiscovery();
        }

        /// <summary>
        /// Opens the discovery dialog modally, so the main form is blocked until it closes. It
        /// receives the current access control and the Presenter's operations.
        /// </summary>
        private void DoDiscovery()
        {
            var form = new DiscoveryForm(_logger,
                Presenter.GetCurrentAccessControl(), 
                Presenter.Operations);
            form.ShowDialog();
        }

        private void DoExit()
        {
            this.Presenter.Exit();
        }

        /// <summary>
        /// Chooses what to open in order of precedence: group node, then module, then RTU, then
        /// project. Any exception is logged and not rethrown.
        /// </summary>
        private void DoOpenProperties()
        {
            try
            {
                var currentRtu = Presenter.CurrentRtu;
                var module = Presenter.CurrentModule;
                var project = Presenter.CurrentProject;

                if (CurrentNode.Data.NodeType == NavTreeNodeType.Group)
                {
                    CurrentNode.OpenProperties();
                }
                else if (module != null)
                {
                    // The first argument is true only while the UI is busy and the user holds the
                    // modify permission.
                    project.Modules.OpenProperties(UiIsBusy && Presenter.GetCurrentAccessControl().HasPermission(PermissionID.DDM_EquipmentConfigModify), Presenter.CurrentProjectAccessControlService);
                }
                else if (currentRtu != null)
                {
                    // The access control service is refreshed before either dialog opens. A
                    // dictionary row that is current in both grid and data takes precedence over
                    // the RTU's own properties.
                    Presenter.CurrentProjectAccessControlService.Update();
                    
                    if (DictionaryCtrl != null && DictionaryCtrl.DictionaryTable.CurrentGridRow != null && DictionaryCtrl.DictionaryTable.CurrentDataRow != null)
                    {
                        DictionaryCtrl.DictionaryTable.EditCurrentRow();
                    }
                    else
                    {
                        DoOpenPropertiesForCurrentRtu();
                    }
                }
                else if (project != null)
                {
                    // Project properties are skipped while the UI is busy. On OK the node's
                    // tooltip is updated around the rename, and the project is then reopened so
                    // the new settings take effect.
                    if (!UiIsBusy && project.OpenProperties(Presenter.CurrentProjectAccessControlService) == DialogResult.OK)
                    {
                        CurrentProjectNode.UpdateToolTip();
                        CurrentProjectNode.Text = project.ProjectDisplayName;
                        CurrentProjectNode.UpdateToolTip();
                        ReopenProject(project);
                    }
                }
            }
            catch (Exception exc)
            {
                _logger.ErrorException("Exception while opening properties.", exc);
            }
        }

        /// <summary>
        /// After the RTU properties dialog, the tree node data and the current workspace are
        /// reloaded so any edits show at once.
        /// </summary>
        private void DoOpenPropertiesForCurrentRtu()
        {
            var project = Presenter.CurrentProject;

            project.Rtus.OpenProperties(Presenter.CurrentProjectAccessControlService);
            RefreshCurPrjRTUTreeNodesData();
            ReloadCurrentWorkSpaceCtrl();
        }

        /// <summary>
        /// Must run on the UI thread and needs the download permission. If no firmware path is
        /// saved, the dialog starts in the user's Personal (Documents) folder.
        /// </summary>
        private void DownloadMc30Firmware()
        {
            AssertRunningInUiThread();

            if (!Presenter.UserHasPermission(PermissionID.DDM_EquipmentConfigDownload))
                return;

            // Get defaults
            var folderName = Properties.Settings.Default.MC30FirmwarePath;
            var serialPort = Properties.Settings.Default.MC30SerialPort;
            if (string.IsNullOrEmpty(folderName))
            {
                folderName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            // let the user select a MC firmware file
            var form = new MC30DownloadForm(serialPort, folderName, ToolboxApplication.Brand.Mc30);
            var result = form.ShowDialog();

            // The chosen file and serial port are written to the settings object here, but Save is
            // not called in this method.
            if (result == DialogResult.OK)
            {
                // Update the settings
                Properties.Settings.Default.MC30FirmwarePath = form.FirmwareFile;
                Properties.Settings.Default.MC30SerialPort = form.SerialPort;

                //display the simple file transfer dialog
                const CGAVIFileType flags = CGAVIFileType.CGAI_SLOW_AVI | CGAVIFileType.CGAI_FAST_AVI | CGAVIFileType.CGAI_GIF;
                // The transfer dialog is shown non-modally before the download starts, so it can
                // display progress. It is passed to the downloader in two constructor slots.
                var dlg = new SimpleFileTransferDlg(ToolboxApplication.RootForm, flags);
                dlg.Text = "Download " + ToolboxApplication.Brand.Mc30 + " Firmware";
                dlg.Show();

                // create the downloader to perform the operation
                var mc30Downloader = new MC30Downloader(form.SerialPort, dlg, dlg);
                // A failed download is logged with its exception and the message is shown to the
                // user.
                try
                {
                    // download the firmware
                    mc30Downloader.Download(form.FirmwareFile);
                }
                catch (Exception exc)
                {
                    _logger.ErrorException("Exception during MC firmware download,", exc);
                    ShowError(exc.Message);
                }
            }
        }

        private void DownloadMc30FirmwareToolStripMenuItemClick(object sender, EventArgs e)
        {
            DownloadMc30Firmware();
        }

        /// <summary>
        /// Needs the modify permission and a current RTU. After OK, CopyPrimaryIntoSecondary(true)
        /// runs through the RTU's own Invoke.
        /// </summary>
        private void DuplicateToolbarButtonClick(object sender, EventArgs e)
        {
            _logger.Info("Duplicate toobar button clicked.");
            if (!Presenter.UserHasPermission(PermissionID.DDM_EquipmentConfigModify))
                return;

            var rtu = Presenter.CurrentRtu;
            if (rtu != null)
            {
                var message = "The Primary processor configuration will be copied to\nthat of the Secondary processor.\n\nContinue?";
                
                var result = ShowMessageBox(message, "Duplicate Configuration", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                if (result == DialogResult.OK)
                {
                    rtu.Invoke(() => { rtu.CopyPrimaryIntoSecondary(true); });
                }
            }
        }

        /// <summary>
        /// Menu state is rebuilt each time the Edit menu opens, so it reflects the current
        /// selection.
        /// </summary>
        private void EditToolStripMenuItemClick(object sender, EventArgs e)
        {
            SetMenus();
        }

        private void ExitToolStripMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("Exit clicked.");
            DoExit();
        }

        private void FileToolStripMenuItemClick(object sender, EventArgs e)
        {
            SetMenus();
        }

        /// <summary>
        /// Completes a tree drag using Presenter.CopyCutItem, which is cast to Rtu and so must hold
        /// an RTU. A copy drag and a move to another project both copy and then paste into the drop
        /// node. A move inside the same project only changes the group.
        /// </summary>
        private void FinishTreeDrop()
        {
            AssertRunningInUiThread();
            try
            {
                var dest = CurrentNode;
                var srcRtu = (Rtu)Presenter.CopyCutItem;
                var srcProject = srcRtu.Project;
                var destProject = dest.Data.Project;

                if (_treeDragIsCopy)
                {
                    // Copy RTU
                    srcRtu.Invoke(() => Presenter.CopyRtu(srcRtu));
                    PasteRtu(dest);
                }
                else if (srcProject == destProject)
                {     // Move RTU (within a Project)
                    var groupId = dest.GroupId;
                    // Dropping into the RTU's own group changes nothing and returns early.
                    if (srcRtu.GroupId == groupId) return;
                    srcRtu.GroupId = groupId;
                    // The dragged node is removed and the RTU is re-added under the destination,
                    // so the tree matches the new GroupId.
                    _copyCutNode.Remove();
                    Presenter.ProjectTreeView.AddRtu(dest, srcRtu);
                }
                else
                // Move RTU (to another Project)
                {
                    srcRtu.Invoke(() => Presenter.CopyRtu(srcRtu));
                    // CurrentNode is set to the drop target before pasting.
                    CurrentNode = dest;
                    PasteRtu(dest);
                }
            }
            catch (Exception exc)
            {
                _logger.ErrorException("Exception in finish tree drop", exc);
            }
            // The pending copy/cut item is cleared after a completed drop or a caught exception.
            Presenter.CopyCutItem = null;
        }

        /// <summary>
        /// Once the form is first shown, the project path from configuration is opened through the
        /// Presenter's command queue. A path that is null or not an existing directory is ignored.
        /// </summary>
        private void Form1Shown(object sender, EventArgs e)
        {
            //  Load the project specified in the config file.
            Presenter.CommandInvoke(() =>
            {
                var projPath = ToolboxApplication.ProjectPath;
                if (projPath != null && System.IO.Directory.Exists(projPath))
                {
                    Presenter.OpenProject(projPath, null);
                }
            });

            // Developer settings are applied again here, in addition to the call made during
            // initialisation.
            SetDeveloperSettings();
        }

        /// <summary>
        /// Needs the modify permission and a current RTU. The import and the workspace reload run
        /// together as one action on the project's dispatcher at UI priority, so the reload sees
        /// the imported data.
        /// </summary>
        private void FromExcelToolStripMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("Import from Excel toolbar menu item clicked.");
            if (!Presenter.UserHasPermission(PermissionID.DDM_EquipmentConfigModify))
                return;

            var rtu = Presenter.CurrentRtu;
            if (rtu != null)
            {
                rtu.Project.Dispatcher.Invoke(() => {
                                                            ExcelImporter.Import(rtu);
                                                            ReloadCurrentWorkSpaceCtrl();
                }, CommandQueuePriority.UI);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Paints a vertical gradient, color1 at the top and color2 at the bottom. The bitmap's
        /// size comes from rect's width and height, and its resolution from the form's graphics.
        /// </summary>
        private Image GetGradientImage(Rectangle rect, Color color1, Color color2)
        {
            var brush1 = new LinearGradientBrush(new Point(0, 0), new Point(0, rect.Height), color1, color2);
            var graphics = CreateGraphics();
            var image = new Bitmap(rect.Width, rect.Height, graphics);
            var gr = Graphics.FromImage(image);

            gr.FillRectangle(brush1, rect);

            return image;
        }

        private ProjectTreeNode GetProjectNode(ToolboxProject project)
        {
            return Presenter.ProjectTreeView.GetProjectNode(project);
        }

        /// <summary>
        /// Does nothing unless the map workspace has been created and an RTU is selected.
        /// </summary>
        private void GotoCurrentRtuOnMap()
        {
            if (_gmapWorkspace != null && Presenter.CurrentRtu != null)
                _gmapWorkspace.GotoRtu(Presenter.CurrentRtu);
        }

        private void GroupMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("Group menu item clicked.");
            NewGroup();
        }

        /// <summary>
        /// Chooses the help topic from the current mode. Modes without a case, such as any not
        /// listed, fall back to the preface.
        /// </summary>
        private void HelpToolbarButtonClick(object sender, EventArgs e)
        {
            _logger.Info("Help toolbar button clicked.");
            var index = HelpTopics.Preface;

            switch(MainFormMode)
            {
                case MainFormMode.ProjectView:
                    index= HelpTopics.projectWebPage;
                     break;
                case MainFormMode.DictionaryView:
                    index = HelpTopics.Dictionaries;
                    break;
                case MainFormMode.EventlogView:
                    index = HelpTopics.webLogging;
                    break;
            }

            var help = new ContextHelp(new UserGuide(this, "User Guide.chm"));

            help.Show(index);
        }

        /// <summary>
        /// Docks the control to fill the panel. A new control is added before the old one is
        /// removed, and _workspace then points to it. Reinstalling the current pane only makes it
        /// visible again.
        /// </summary>
        private void InstallWorkspace(UserControl c)
        {
            c.Dock = DockStyle.Fill;

            if (c != _workspace)
            {
                splitContainer1.Panel2.Controls.Add(c);
                if (_workspace != null)
                    splitContainer1.Panel2.Controls.Remove(_workspace);
                _workspace = c;
            }

            if (_workspace != null)
                _workspace.Visible = true;
        }

        /// <summary>
        /// Searches the current project for the RTU path first, then each project in collection
        /// order, and stops at the first match.
        /// </summary>
        private void InvokeLoadRtu(string path, IReentrantScope whitelistScope)
        {
            try
            {
                Rtu rtu = null;
                rtu = Presenter.CurrentProject.Rtus.FindRtu(path);

                if (rtu == null) // Search the other Projects
                {
                    foreach (var project in Presenter.Projects)
                    {
                        rtu = project.Rtus.FindRtu(path);
                        if (rtu != null)
                            break;
                    }
                }
                // A missing RTU triggers the debug assertion and is then skipped. A found RTU is
                // put on the load queue with the Presenter as argument.
                DebugUtil.Assert(rtu != null, "Null RTU in Form1.LoadRtu");
                if (rtu != null)
                    rtu.AddToLoadQueue(Presenter);

                // The whitelist scope is left after the RTU is queued. Exceptions are logged at
                // debug level only.
                whitelistScope.Leave();
            }
            catch (Exception exc)
            {
               _logger.DebugException("Exception loading RTU", exc);
            }
        }

        /// <summary>
        /// Acts only while the Kf link is initialised. It detaches the restart handler and shuts
        /// the link down before reporting, so a second response finds it uninitialised.
        /// </summary>
        private void KfResponseProc(KFResponseEventArgs e)
        {
            if (_kfInit != null && _kfInit.KFInitialized)
            {
                _kfInit.KFProt.KFRestartRTUResponse -= RestartRTUProc;
                UninitKf(_kfInit);
                CommunicatingToRTU = false;
                ClearStatusText();

                // Both a valid response and a protocol error are reported as the RTU restarting.
                // Any other result is reported as a failed connection.
                if ((e.CommResult == RxResult.RESPONSE_VALID) || (e.CommResult == RxResult.PROTOCOL_ERROR))
                {
                    ShowMessageBox("The RTU is restarting.", "RTU Restarting", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    ShowMessageBox("Unable to connect to RTU", "Restart Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// The context service is told about the node's model before a new SeFTA pane is built and
        /// installed. A fresh pane is created on every call.
        /// </summary>
        private void ShowSeFTAPane(TBTreeNode selectedTreeNode)
        {
            var node = (SeFtaTreeNode)selectedTreeNode;
            var model = node.Model;

            Presenter.ContextService.OnFocusChanged(model);
            InstallWorkspace(new SeFtaDetailsWinformsPane(
                Presenter.ContextService,
                Presenter.CurrentProject.Authentication,
                Presenter.Navigation,
                Presenter.ViewOptions,
                Presenter.PreSaveBroadcaster, _logger));
        }

        /// <summary>
        /// The backups pane is created once, on first use, and the same instance is reinstalled on
        /// every later call.
        /// </summary>
        private void ShowBackupsPane()
        {
            if (this._backupsPane == null)
            {
                this._backupsPane = new BackupsPane(
                    Presenter.ContextService,
                    Presenter.Navigation,
                    Presenter.Operations,
                    this,
                    Presenter.ViewOptions, 
                    Presenter.BackupService,
                    Presenter.BackupRepositories,
                    Presenter.PreSaveBroadcaster,
                    _logger);
            }

            InstallWorkspace(this._backupsPane);
        }

        /// <summary>
        /// Unlike the backups pane, a new roles pane is built each time from the current project's
        /// policy and authentication.
        /// </summary>
        private void ShowRolesPane()
        {
            InstallWorkspace(new RolesPane(
                Presenter.ContextService,
                Presenter.CurrentProject.Authentication.Policy, 
                Presenter.CurrentProject.Authentication,
                Presenter.Navigation,
                Presenter.ViewOptions,
                Presenter.CurrentProject.Operations,
                    Presenter.PreSaveBroadcaster, _logger));
        }

        /// <summary>
        /// Builds a new users pane on each call, bound to the current project's authentication and
        /// operations.
        /// </summary>
        private void ShowUsersPane()
        {
            InstallWorkspace(new UsersPane(
                                            Presenter.ContextService,
                                            Presenter.CurrentProject.Authentication,
                                            Presenter.Navigation,
                                            Presenter.ViewOptions,
                                            this,
                                            Presenter.CurrentProject.Operations,
                                            Presenter.PreSaveBroadcaster, _logger));
        }

        /// <summary>
        /// The focus is set to the selected user's model before the details pane is built.
        /// </summary>
        private void ShowUserDetailsPane(TBTreeNode selectedTreeNode)
        {
            var node = (UserTreeNode)selectedTreeNode;
            var model = node.Model;

            Presenter.ContextService.OnFocusChanged(model);
            InstallWorkspace(new UserDetailsPane(
                                    Presenter.ContextService,
                                    Presenter.CurrentProject.Authentication,
                                    Presenter.Navigation,
                                    Presenter.ViewOptions,
                                    this,
                                    Presenter.CurrentProject.Operations,
                                    Presenter.PreSaveBroadcaster, _logger));
        }

        /// <summary>
        /// The focus is set to the selected role's model before the details pane is built.
        /// </summary>
        private void ShowRoleDetailsPane(TBTreeNode selectedTreeNode)
        {
            var node = (RoleTreeNode)selectedTreeNode;
            var model = node.Model;

            Presenter.ContextService.OnFocusChanged(model);
            InstallWorkspace(new RoleDetailsPane(
                                                Presenter.ContextService,
                                                Presenter.CurrentProject.Authentication.Policy,
                                                Presenter.CurrentProject.Authentication,
                                                Presenter.Navigation,
                                                Presenter.ViewOptions,
                                                this,
                                                Presenter.CurrentProject.Operations,
                                                Presenter.PreSaveBroadcaster, _logger));
        }


        /// <summary>
        /// Resizing the mode label re-runs theme setup so the themed controls fit the new size.
        /// </summary>
        private void MainFormModeNameResize(object sender, EventArgs e)
        {
            SetupThemeControls();
        }

        /// <summary>
        /// Rebuilds the icon by merging it with the red, yellow and green status icons.  All
        /// icons are added to the imagelist for the project tree.
        /// </summary>
        private int MakeImageCircles(Icon baseIcon)
        {
            // Returns the index of the first of the six images this call adds. With 5 images
            // already in the list it returns 5 and leaves 11. The six circle resources are merged
            // and added in order, circle1 to circle6.
            int baseIndex = treeNodeImageList.Images.Count;
            Bitmap newBitmap = UiUtils.MergeIconAndBitmap(baseIcon, Resources.circle1, 16, 16, 8, 8);
            treeNodeImageList.Images.Add(newBitmap);

            newBitmap = UiUtils.MergeIconAndBitmap(baseIcon, Resources.circle2, 16, 16, 8, 8);
            treeNodeImageList.Images.Add(newBitmap);

            newBitmap = UiUtils.MergeIconAndBitmap(baseIcon, Resources.circle3, 16, 16, 8, 8);
            treeNodeImageList.Images.Add(newBitmap);

            newBitmap = UiUtils.MergeIconAndBitmap(baseIcon, Resources.circle4, 16, 16, 8, 8);
            treeNodeImageList.Images.Add(newBitmap);

            newBitmap = UiUtils.MergeIconAndBitmap(baseIcon, Resources.circle5, 16, 16, 8, 8);
            treeNodeImageList.Images.Add(newBitmap);

            newBitmap = UiUtils.MergeIconAndBitmap(baseIcon, Resources.circle6, 16, 16, 8, 8);
            treeNodeImageList.Images.Add(newBitmap);

            return baseIndex;
        }

        /// <summary>
        /// The toolbar button and the menu item both run DoMirror through the current project's
        /// Invoke.
        /// </summary>
        private void MirrorButtonClick(object sender, EventArgs e)
        {
            _logger.Info("Mirror button clicked.");
            Presenter.CurrentProject.Invoke(DoMirror);
        }

        private void MirrorMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("Mirror menu item clicked.");
            Presenter.CurrentProject.Invoke(DoMirror);
        }

        /// <summary>
        /// NewModule runs through the current project's Invoke, so a current project must exist.
        /// </summary>
        private void ModuleToolStripMenuItemClick(object sender, EventArgs e)
        {
            Presenter.CurrentProject.Invoke(NewModule);
        }

        /// <summary>
        /// Needs the modify permission. A group is added only when both a current project and its
        /// tree node exist.
        /// </summary>
        private void NewGroup()
        {
            _logger.Info("New group menu item clicked.");
            if (!Presenter.UserHasPermission(PermissionID.DDM_EquipmentConfigModify))
                return;

            if (Presenter.CurrentProject != null && CurrentProjectNode != null)
            {
                CurrentProjectNode.AddGroup();
            }
        }

        /// <summary>
        /// After the permission check the dictionary is shown. AskNewVariables is queued with
        /// BeginInvoke, so it runs after ShowDictionary has returned.
        /// </summary>
        private void NewVariableMenuItemClick(object sender, EventArgs e)
        {
            _logger.Info("New variable menu item clicked.");
            if (!Presenter.UserHasPermission(PermissionID.DDM_EquipmentConfigModify))
                return;

            ShowDictionary();
            Dispatcher.BeginInvoke(new Action(AskNewVariables));
        }

        /// <summary>
        /// Shuts down IsaGraf, comms analysis, the Kf link and all UDP handlers before asking the
        /// Presenter. If the Presenter refuses, the close is cancelled, but those shutdowns have
        /// already happened.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            _logger.Debug("Closing form");
            IsaGrafPropi.CloseIsaGraf();

            if (_commsAnalyzerWorkspace != null)
            {
                _commsAnalyzerWorkspace.CloseComms();
            }

            if (_kfInit != null && _kfInit.KFInitialized)
            {
                _kfInit.KFProt.KFRestartRTUResponse -= RestartRTUProc;
                UninitKf(_kfInit);
                CommunicatingToRTU = false;
            }

            UdpManager.CloseAll();

            if (!Presenter.OnApplicationClosing())
            {
                _logger.Debug("Delaying application close while user closes projects.");
                e.Cancel = true;
                return;
            }

            // Settings are saved only when the close goes ahead.
            Presenter.SaveSettings();
        }

        #endregion
    }
}
