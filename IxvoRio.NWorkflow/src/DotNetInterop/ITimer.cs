/*
 * Mirrors the members of System.Timers.Timer, including its Elapsed event and init pair, so code
 * can work against an interface instead of the concrete timer class.
 */
using System;
using System.ComponentModel;
using System.Timers;

namespace IxvoRio.NWorkflow.DotNetInterop
{
    public interface ITimer
    {
        bool AutoReset { get; set; }
        bool Enabled { get; set; }
        double Interval { get; set; }
        ISynchronizeInvoke SynchronizingObject { get; set; }

        void Dispose();
        event EventHandler Disposed;

        void BeginInit();
        void Close();
        void EndInit();

        void Start();
        void Stop();

        event ElapsedEventHandler Elapsed;
    }
}
