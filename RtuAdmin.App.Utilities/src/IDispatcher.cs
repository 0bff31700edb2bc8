using System;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Runs actions on the UI thread.
    /// </summary>
    public interface IDispatcher
    {
        void Invoke(Action action);

        void BeginInvoke(Action action);

        bool InvokeRequired { get; }
    }
}
