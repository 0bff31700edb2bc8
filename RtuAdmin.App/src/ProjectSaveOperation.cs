/*
 * Coordinates saving and moving a toolbox project. SynchronousSave runs on the command thread. It
 * pauses file-watcher notifications and raises the pre-save notification. It then queues one
 * background command per non-deleted RTU and blocks on a GroupListener until all of them finish.
 * Unless the project reports an error, it saves the database and rebuilds the security manifest.
 * Two counters track outstanding work: _busyCount counts open SavingScopes, and _queueCount counts
 * commands queued through Invoke until OnCompleted is called on this object. While the state is
 * Saving, the SavingState getter lowers it to NotSaving once both counters are zero and the RTU
 * collection has stopped saving. Move queues one command that saves, copies the folder to the new
 * location, deletes the old one and repoints the project.
 */
using System;
using System.IO;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Views;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    /// <summary>
    /// Handles saving of project editing.
    /// </summary>
    public class ProjectSaveOperation : ICompletedListener<ToolboxProject>
    {
        private readonly Action<string> _buildSecurityManifest;
        private readonly ILogger _logger;
        private readonly ToolboxProject _project;
        private readonly Action _saveProjectDatabase;
        /// <summary>
        /// Raised by each SavingScope constructor and lowered by its Dispose.
        /// </summary>
        private int _busyCount;
        /// <summary>
        /// Raised before every command is queued and lowered in OnCompleted of this listener.
        /// </summary>
        private int _queueCount;
        private SavingState _savingState;

        public ProjectSaveOperation(ToolboxProject project, Action saveProjectDatabase, Action<string> buildSecurityManifest, ILogger logger)
        {
            _project = project;
            _saveProjectDatabase = saveProjectDatabase;
            _buildSecurityManifest = buildSecurityManifest;
            _logger = logger;
            _savingState = SavingState.NotSaving;
        }

        public SavingState SavingState
        {
            get
            {
                // Only Saving is re-evaluated on read; Error and NotSaving stay until a setter
                // changes them. For example, with _busyCount 0, _queueCount 0 and Rtus.IsSaving
                // false, reading while in Saving stores and returns NotSaving.
                if (_savingState == SavingState.Saving)
                {
                    _savingState = _project.Rtus.IsSaving || IsBusy ? SavingState.Saving : SavingState.NotSaving;
                }
                return _savingState;
            }
            set { _savingState = value; }
        }

        private bool IsBusy
        {
            get { return _busyCount > 0 || _queueCount > 0; }
        }

        public IDisposable GetSavingScope()
        {
            return new SavingScope(this);
        }

        /// <summary>
        /// Call this when the file backup is not used to save project.
        /// </summary>
        public void SynchronousSave(bool showProgress)
        {
            // If the dispatcher reports that an invoke is needed, the caller is not on the command
            // thread and the method refuses to run.
            if (_project.Dispatcher.InvokeRequired)
            {
                throw new RtuAdminException("Must run in command thread.");
            }

            SavingState = SavingState.Saving;

            // Pausing notifications keeps the save's own file writes from being seen as outside
            // changes. The finally block resumes them on normal exit, on an early return and on an
            // exception.
            _project.FileWatcher.SuspendNotifications();

            try
            {
                _project.PreSaveNotification(new PreSaveNotificationEvent());

                using (var groupListener = new GroupListener<ToolboxProject>(this))
                {
                    SaveRtus(showProgress, groupListener);
                    // Blocks until every listener handed out by GetListener inside SaveRtus has
                    // been completed.
                    groupListener.WaitUntilAllDone();
                }

                // This checks the project's own SavingState, not this object's. On Error the
                // database, manifest and OnSaveFinished steps are all skipped.
                if (_project.SavingState == SavingState.Error)
                {
                    return;
                }

                // Save database or copy temporary data into it.
                _project.CheckDatabaseFileNotLocked();
                _saveProjectDatabase();
                _buildSecurityManifest(_project.ProjectPath);

                OnSaveFinished();
            }
            finally
            {
                _project.FileWatcher.ResumeNotifications();
            }
        }

        /// <summary>
        /// Move project to any (local) path.
        /// </summary>
        public IQueuedOperation Move(string newPath)
        {
            _logger.Debug("Moving project from '{0}' to '{1}'.", _project.ProjectPath, newPath);
            // Set before queuing so that SavingState reads Saving while the move command is still
            // waiting in the queue.
            SavingState = SavingState.Saving;

            // This object is the listener here, so _queueCount drops again when the move command
            // completes.
            return Invoke(() =>
                {
                    using (GetSavingScope())
                    {
                        // If 'newPath' exists and is a file (e.g. project.1.manifest) then use its parent directory instead.
                        string projectFolder = File.Exists(newPath) ? Path.GetDirectoryName(newPath) : newPath;

                        // Because updating name rebuilds manifest..
                        using (_project.GetUpdateScope())
                        {
                            bool moved = false;
                            try
                            {
                                // The display name becomes the last path segment of the target
                                // folder, set inside the update scope.
                                _project.ProjectDisplayName = FileUtil.GetFilename(projectFolder);

                                // SynchronousSave throws unless it runs on the command thread;
                                // here it runs from the project's command queue.
                                SynchronousSave(true);

                                // This is an exact, case-sensitive string comparison. Returning
                                // here leaves the lambda, so the manifest rebuild further down is
                                // skipped; SynchronousSave has already built it at this path.
                                if (projectFolder == _project.ProjectPath)
                                {
                                    // Moving to same folder.
                                    SavingFormInstance.Close();
                                    return;
                                }

                                using (_project.GetUpdateScope())
                                {
                                    // Anything already at the target folder is deleted first.
                                    // Copying happens only if that delete reports success.
                                    bool deleteSucceeded = FileUtil.DeleteFolder(projectFolder);
                                    if (deleteSucceeded)
                                    {
                                        bool copySucceeded = FileUtil.CopyDirectory(_project.ProjectPath, projectFolder);
                                        if (copySucceeded)
                                        {
                                            // Set before the old folder is removed. If every
                                            // delete retry fails, the exception is caught below
                                            // but the project is still repointed to the new copy.
                                            moved = true;
                                            int count = 0;
                                            while (true)
                                            {
                                                try
                                                {
                                                    FileUtil.DeleteFolder(_project.ProjectPath);
                                                    break;
                                                }
                                                catch (IOException e)
                                                {
                                                    _logger.Warn("Problem deleting folder.", e);

                                                    // Counting attempts: failures 1 to 10 each sleep 250
                                                    // ms, and the 11th failure rethrows. That is at most
                                                    // 11 delete attempts and about 2.5 seconds of
                                                    // waiting.
                                                    if (++count > 10)
                                                    {
                                                        throw;
                                                    }
                                                    // We suspect this is a .net permission deviation from windows.
                                                    System.Threading.Thread.Sleep(250);
                                                }
                                            }
                                            
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Every exception from display name, save, delete or copy is
                                // logged and swallowed. The flag alone decides whether the path
                                // changes.
                                _logger.ErrorException("Exception while moving project.", e);
                            }
                            if (moved)
                            {
                                _project.SetProjectFolderPath(projectFolder);
                            }
                        }
                        // Rebuilt at whichever path the project now has: the new folder if the
                        // move succeeded, otherwise the old one.
                        _buildSecurityManifest(_project.ProjectPath);
                        SavingFormInstance.Close();
                    }
                }, this, "Move");
        }

        public void OnError()
        {
            // Error is sticky: the getter does not re-evaluate it, and OnSaveFinished does not
            // clear it.
            SavingState = SavingState.Error;
        }

        private void OnSaveFinished()
        {
            if (SavingState != SavingState.Error)
            {
                SavingState = SavingState.NotSaving;
            }
        }

        /// <summary>
        /// Queues one save command per RTU that is not marked deleted. It shows the progress form
        /// when asked to, and holds a SavingScope and the UI-busy flag while it does the queuing.
        /// </summary>
        private void SaveRtus(bool showProgress, GroupListener<ToolboxProject> groupListener)
        {
            SavingState = SavingState.Saving;

            using (var savingScope = GetSavingScope())
            {
                try
                {
                    if (showProgress)
                    {
                        // The progress form is given Rtus.Count as its total number of steps.
                        SavingFormInstance.Show(_project.ProjectDisplayName, _project.Rtus.Count);
                    }

                    ToolboxApplication.RootForm.UiIsBusy = true;

                    foreach (Rtu rtu in _project.Rtus)
                    {
                        if (!rtu.Deleted)
                        {
                            // Each foreach iteration has its own rtu variable, so each queued
                            // action saves the RTU it was created for.
                            Action action = () =>
                            {
                                SavingFormInstance.RtuName = rtu.Name;
                                rtu.Save();
                                SavingFormInstance.Step();
                            };
                            // Each command gets its own listener from the group, which is what
                            // WaitUntilAllDone waits on.
                            Invoke(action, groupListener.GetListener(), string.Format("Save RTU '{0}'.", rtu.Name));
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Exception while saving RTUs.", e);
                    ToolboxApplication.RootForm.ShowError(e);
                    ToolboxApplication.RootForm.UiIsBusy = false;
                    SavingFormInstance.Close();
                    // An exception during queuing reports the error to the UI, closes the progress
                    // form and makes SavingState Error.
                    SavingState = SavingState.Error;
                }
                finally
                {
                    ToolboxApplication.RootForm.UiIsBusy = false;
                }
            }
        }

        /// <summary>
        /// Wraps an action as a background-priority SynchronisedCommand whose condition is always
        /// true, and passes it to the project's command queue. The queue counter rises before the
        /// call so the work counts as busy at once.
        /// </summary>
        private IQueuedOperation Invoke(Action action, ICompletedListener<ToolboxProject> listener, string name)
        {
            _queueCount++;
            try
            {
                return _project.CommandQueue.Invoke(new SynchronisedCommand<ToolboxProject>(_project, action, () => true, listener,
                    CommandQueuePriority.Background, name));
            }
            catch
            {
                // On the command thread the command runs at once, and one that throws reports no
                // completion; it is reported here, so nothing waits for it for good.
                listener.OnCompleted(_project);
                throw;
            }
        }

        /// <summary>
        /// Only commands queued with this object as the listener lower the counter here.
        /// </summary>
        void ICompletedListener<ToolboxProject>.OnCompleted(ToolboxProject token)
        {
            _queueCount--;
        }

        /// <summary>
        /// Counts as busy work for as long as it is open, from construction until Dispose, which
        /// keeps SavingState at Saving.
        /// </summary>
        private class SavingScope : IDisposable
        {
            private readonly ProjectSaveOperation _projectSaveOperation;

            public SavingScope(ProjectSaveOperation projectSaveOperation)
            {
                _projectSaveOperation = projectSaveOperation;
                _projectSaveOperation._busyCount++;
            }

            public void Dispose()
            {
                _projectSaveOperation._busyCount--;
            }
        }
    }
}
