/*
 * Start takes a folder and the listener for its changes. Notifications can be suspended and
 * resumed, and the watcher is ended with Stop, Close or Flush.
 */
using NWorkflow = IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework
{
    public interface IFilesWatcher
    {
        void SuspendNotifications();
        void ResumeNotifications();

        void Start(string folder, IChangeListener<IFilesWatcher> listener);
        void Stop();
        void Close();
        void Flush();
    }
}
