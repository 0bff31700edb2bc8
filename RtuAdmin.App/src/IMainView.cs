/*
 * Contract for the main window. It combines window ownership, RTU loading and project-state
 * listening with change notifications for a project, its LoadState and its BusyStateId. It adds
 * status, message, progress, menu, tree and workspace members. Implementers receive project
 * changes through the inherited listener interfaces, alongside the direct calls declared here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App
{
    public interface IMainView : IOwningWindow,
                                 IRtuLoader,
                                 IProjectStateListener,
                                 IChangeListener<IProject>,
                                 IChangeListener<IProject, LoadState>,
                                 IChangeListener<IProject, BusyStateId>
    {
        string Text { get; set; }
        /// <summary>
        /// Marked UsedImplicitly, so it can be reached other than through direct calls; renaming it
        /// may break such use without a compile error.
        /// </summary>
        [UsedImplicitly] bool UiIsBusy { get; set; }
        /// <summary>
        /// Write-only: callers can set the capturing flag but cannot read it back through this
        /// interface.
        /// </summary>
        bool Capturing { set; }
        TreeView ProjectsTree { get; }
        FormWindowState WindowState { get; }
        Point Location { get; }
        Size Size { get; }
        bool Visible { get; }
        bool Enabled { get; set; }
        void Refresh();
        void RemoveProjectNode(ToolboxProject project);
        void ShowFinished(string message);
        void Dispose();
        void ShowError(string message);
        void ShowMessage(string message);
        void ShowProgress(string message, int progress);
        void SetStatusText(string txt);
        void SetStatusTextWithProgress(string txt);
        void SetMenus();
        void RefreshRecentOpenedProjects();
        void ClearStatusText();
        void SetDeveloperSettings();
        void SelectRtuId(int id);
        void Close();

        void ReloadWorkSpaceIfSelected(IRtu rtu);

        void ReloadWorkSpaceIfIsaSelectedInvoker(IIsaGrafDataSet isa);

        [ExcludeFromCodeCoverage]
        void AssertRunningInUiThread();

        void LoadWorkspaceCtrl(TBTreeNode selectedTreeNode);
        /// <summary>
        /// Takes a listener typed on BuildResult, so the build outcome reaches the caller through
        /// that listener rather than through a return value.
        /// </summary>
        void Build(ICompletedListener<BuildResult> buildCompletedListener);
        /// <summary>
        /// Returns the DialogResult, so the caller can branch on which button from the given
        /// MessageBoxButtons set was chosen.
        /// </summary>
        DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }
}
