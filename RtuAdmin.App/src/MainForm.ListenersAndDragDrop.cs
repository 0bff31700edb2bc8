using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.EventLog;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Properties;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Uploading;
using RtuAdmin.Users;
using RtuAdmin.App.Utilities;
using RtuAdmin.Revision;
using RtuAdmin.Users;
using RtuAdmin.App.Framework.Security.RBAC;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security.RBAC;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Downloading;
using RtuAdmin.App.EventLog;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.RtuManagement;
using RtuAdmin.App.Uploading;
using RtuAdmin.Users;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App
{
	/// <summary>
	/// The Main form.
	/// </summary>
	public partial class MainForm : Form, IMainView, IOwningWindow, IRtuLoader, IProjectStateListener, IChangeListener<IProject, LoadState>, IChangeListener<IProject, BusyStateId>,
		IDisplayer, IChangeListener<IAccessControl>, IChangeListener<IProject>, IChangeListener<ICurrentProjectService>
	{
		/// <summary>Event fires when current RTU is communicating.</summary>
		public event EventHandler<CommunicatingToRTUEventArgs> CommToRTUChanged
		{
			add { _commToRtuChanged += value; }
			remove { _commToRtuChanged -= value; }
		}

		#region Private

		private void WunderButtonClicked(MainFormMode mode, string title)
		{
			_logger.Info("Navigation button {0} clicked.", title);

			if (Presenter.CurrentRtu != null)
			{
				Presenter.SelectRtu(Presenter.CurrentRtu.Id);
			}
			MainFormMode = mode;
			titleLabel.Text = title.Trim();
			// Every navigation button is reset before the workspace for the new mode is reloaded.
			wunderProjects.SetBackground(false);
			wunderDictionary.SetBackground(false);
			wunderEventLog.SetBackground(false);
			wunderMap.SetBackground(false);
			wunderCapture.SetBackground(false);
			ReloadCurrentWorkSpaceCtrl();
		}

		/// <summary>Copy to clipboard the main form if mouse over it.</summary>
		/// <param name="sender">Send event.</param>
		/// <param name="e">Arguments.</param>
		private void CopyMenuItemClick(object sender, EventArgs e)
		{
			_logger.Info("Copy menu clicked.");
			CopyToClipboard();
		}

		/// <summary>
		/// Currents the domain_ assembly resolve.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="System.ResolveEventArgs" /> instance containing the event data.</param>
		/// <returns>Always returns null.</returns>
		private Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Returning null leaves the assembly unresolved, so the runtime reports the load
			// failure.
			return null;
		}

		/// <summary>Opens a project.</summary>
		/// <param name="sender">The send event.</param>
		/// <param name="e">The event args.</param>
		private void OpenToolStripMenuItemClick(object sender, EventArgs e)
		{
			_logger.Info("Tool strip Open Project menu item clicked.");
			Presenter.OpenProject();
		}

		/// <summary>Creates a new project if accelerator or tool bar new project clicked.</summary>
		/// <param name="sender">The send event.</param>
		/// <param name="e">The event args.</param>
		private void ProjectToolStripMenuItemClick(object sender, EventArgs e)
		{
			_logger.Info("Tool strip New Project menu item clicked.");
			NewProject();
		}

		/// <summary>Displays the RTU display/downloader when a tree item is selected.</summary>
		/// <param name="sender">The send event.</param>
		/// <param name="e">The event args.</param>
		private void TreeView1AfterSelect(object sender, TreeViewEventArgs e)
		{
			_logger.Debug("Tree view after select.");
			AssertRunningInUiThread();

			// With no node selected, the current project and workspace stay as they are.
			if (CurrentNode == null)
			{
				return;
			}
			// The listener moves from the previous project's authentication broadcaster to the new
			// one, so only the current project's access changes reach this form. It is removed
			// before Current changes and added after.
			if (Presenter.Projects.Current != null)
			{
				Presenter.Projects.Current.Authentication.Broadcaster.RemoveListener(this);
			}

			Presenter.Projects.Current = CurrentNode.Data.Project;
			// Runs after Current is replaced, so the download controller gets the new project's
			// access context.
			Presenter.DownloadAccessController.OnContextChanged(Presenter.GetCurrentAccessControl());

			if (Presenter.Projects.Current != null)
			{
				Presenter.Projects.Current.Authentication.Broadcaster.AddListener(this);
				// The security menus follow the access state of the project now current.
				((IChangeListener<IAccessControl>) this).OnChange(Presenter.Projects.Current.Authentication);
			}
			LoadWorkspaceCtrl(CurrentNode);
			Text = Presenter.GetTitle();
		}

		#region Implementation of IChangeListener<IProject,LoadState>

		/// <summary>Notification of a change of project state.</summary>
		/// <param name="project">The project.</param>
		/// <param name="state">The state.</param>
		void IChangeListener<IProject, LoadState>.OnChange(IProject project, LoadState state)
		{
			if (project == null)
			{
				return;
			}

			// A successful load is the only state that clears the busy flag.
			if (project.LoadState == LoadState.LoadSucceeded)
			{
				_logger.Debug("Project '{0}' loaded", project.Name);
				SetStatusText("Project opened");
				UiIsBusy = false;
				return;
			}

			if (project.LoadState == LoadState.Loading)
			{
				var msg = string.Empty;
				// Assumes every project passed here is a ToolboxProject; any other type throws on
				// this cast.
				var rtus = ((ToolboxProject)project).Rtus;
				if (rtus != null)
				{
					var rtus2 = rtus.GetAll().ToArray();
					int loaded = rtus2.Count(x => x.LoadState == LoadState.LoadSucceeded);

					// While still loading, once at least one RTU has loaded the status reads
					// "Project opened" instead of showing progress.
					if (loaded > 0)
					{
						msg = "Project opened";
					}
				}
				if (string.IsNullOrWhiteSpace(msg))
				{
					SetStatusTextWithProgress("Loading project");
				}
				else
				{
					SetStatusText(msg);
				}
				return;
			}
			// Any state other than loading or loaded clears the status text.
			ClearStatusText();
		}

		#endregion


		#region Implementation of IChangeListener<ICurrentProjectService>

		void IChangeListener<ICurrentProjectService>.OnChange(ICurrentProjectService state)
		{
			SetMenus();
		}

		#endregion

		#region Implementation of IChangeListener<IProject,BusyStateId>

		/// <summary>State change notification event.</summary>
		/// <param name="sender">The project that has changed.</param>
		/// <param name="state">The busy state.</param>
		void IChangeListener<IProject, BusyStateId>.OnChange(IProject sender, BusyStateId state)
		{
			SetMenus();
		}

		#endregion

		/// <summary>
		/// Called when [communicating RTU state] is changed.
		/// </summary>
		/// <param name="e">The <see cref="CommunicatingToRTUEventArgs" /> instance containing the event data.</param>
		protected virtual void OnCommToRTUChanged(CommunicatingToRTUEventArgs e)
		{
			// The local copy keeps the handler from turning null if the last subscriber leaves
			// between the check and the call.
			var handler = _commToRtuChanged;
			if (handler != null) handler(this, e);
		}

		#region IMainView Members

		/// <summary>Shows an error on the label near the progress.</summary>
		/// <param name="message">The message.</param>
		public void ShowError(string message)
		{
			_logger.Error(message);
			// An error ends progress mode.
			_showProgress = false;
			_errorStr = message;
		}

		/// <summary>Records a finished message.</summary>
		/// <param name="message">The message.</param>
		public void ShowFinished(string message)
		{
			_logger.Info("Finished '{0}'.", message);
			_showProgress = false;
			_statusStr = message;
		}

		/// <summary>Records a status message.</summary>
		/// <param name="message">The message.</param>
		public void ShowMessage(string message)
		{
			// Once a progress message is showing, the same text is ignored so it does not switch
			// progress off or log again. Any other text, or any text when no progress is showing,
			// is logged and replaces the status.
			if (!_showProgress || !_statusStr.Equals(message))
			{
				_logger.Info("Show '{0}'.", message);
				_showProgress = false;
				_statusStr = message;
			}
		}

		/// <summary>Records a progress message.</summary>
		/// <param name="message">The message.</param>
		/// <param name="progress">The progress.</param>
		public void ShowProgress(string message, int progress)
		{
			// Logs and records only when progress mode is off, the status is blank or the text
			// differs, so repeated calls with the same message log once. The progress number does
			// not change the recorded state.
			if (!_showProgress || string.IsNullOrWhiteSpace(_statusStr) || !_statusStr.Equals(message))
			{
				_logger.Info("Show progress '{0}'.", message);
				_showProgress = true;
				_statusStr = message;
			}
		}

		#endregion

		#region Implementation of IOwningWindow

		/// <summary>Displays an exception.</summary>
		/// <param name="exception">
		/// The exception.
		/// </param>
		public void ShowError(Exception exception)
		{
			_logger.ErrorException("Exception.", exception);

			string message = exception.Message;
			// The inner message is added only when it is non-empty; for example "Save failed" with
			// inner "Access denied" becomes "Save failed\nAccess denied". The fallback text is
			// used only when there is no inner message and the outer one is blank.
			if (exception.InnerException != null && exception.InnerException.Message.Length > 0)
			{
				message = message + "\n" + exception.InnerException.Message;
			}
			else if (string.IsNullOrWhiteSpace(message))
			{
				message = "An error occured. See log files for more information.";
			}
			ShowError(message);
		}

		/// <summary>Shows the error.</summary>
		/// <param name="message">The message.</param>
		private void DisplayError(string message)
		{
			ShowMessageBox(string.Format("The application encountered an error:\r\n\r\n   {0}\r\n\r\nMore details about this error have been " +
				"recorded in the log files. If the error persists contact support.", message), ToolboxApplication.PROGRAMNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion

		#endregion

		#region Form Events

		/// <summary>
		/// Displays the key down.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs" /> instance containing the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
		}

		/// <summary>Returns true if the drop should be accepted.</summary>
		/// <param name="path">The dropped path.</param>
		/// <returns>Returns true if the drop should be accepted.</returns>
		private bool CanDragDropFile(string path)
		{
			bool accept = false;
			if (path != null)
			{
				string path2 = path;
				// Accepts either the project file itself or a folder. A folder such as "C:\Proj"
				// is checked as "C:\Proj" followed by a backslash and the brand's project file
				// name.
				string projPath = @"\" + ToolboxApplication.Brand.ProjectFile;
				if (!path.EndsWith(projPath))
				{
					path2 = (string)path.Clone() + projPath;
				}
				accept = File.Exists(path2);
				if (accept)
				{
					// Rejects a project that is already open. The comparison is an exact,
					// case-sensitive string match against each project's DbPath.
					foreach (ToolboxProject prj in Presenter.Projects)
					{
						if (path2.Equals(prj.DbPath))
						{
							accept = false;
							break;
						}
					}
				}
			}
			return accept;
		}

		/// <summary>Rs the tb_ form1_ drag drop.</summary>
		/// <param name="sender">The send event.</param>
		/// <param name="e">The event args.</param>
		private void Form1DragDrop(object sender, DragEventArgs e)
		{
			try
			{
				string path = GetDragFile(e);
				if (path != null)
				{
					_delegateOpenProj = Presenter.OpenProject;
					// BeginInvoke queues the open so it runs after the drop handler returns, and
					// the drag source is not held for the whole load.
					BeginInvoke(_delegateOpenProj, path, null, false);
					Activate();
				}
			}
			catch (Exception exc)
			{
				_logger.ErrorException("Error in DragDrop function.", exc);
			}
		}

		/// <summary>Handles the DragEnter event.</summary>
		/// <param name="sender">The send event.</param>
		/// <param name="e">The event args.</param>
		private void Form1DragEnter(object sender, DragEventArgs e)
		{
			string path = GetDragFile(e);

			e.Effect = path != null ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>Gets the event file.</summary>
		/// <param name="e">The event.</param>
		/// <returns>Returns the first dropped path, or null when it is not a project that can be opened.</returns>
		private string GetDragFile(DragEventArgs e)
		{
			string path = null;
			var obj = (Array)e.Data.GetData(DataFormats.FileDrop);
			if (obj != null && obj.Length > 0)
			{
				// Only the first dropped item is considered; any others are ignored.
				path = obj.GetValue(0).ToString();
				if (!CanDragDropFile(path))
				{
					path = null;
				}
			}
			return path;
		}

		#endregion

		#region IDispose

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
