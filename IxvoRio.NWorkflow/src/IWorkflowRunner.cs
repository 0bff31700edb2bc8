/*
 * Drives a running workflow: it hears activity and step progress, holds the current step, supplies
 * timers through its factory, and moves to another step or exits.
 */
using System;
using IxvoRio.NWorkflow.DotNetInterop;
using IxvoRio.NWorkflow.ProgressMonitoring;
using IxvoRio.NWorkflow.Steps;

namespace IxvoRio.NWorkflow
{
    public interface IWorkflowRunner<T> : IActivityListener<T>, IStepProgressListener
    {
        IStep CurrentStep { get; set; }
        object SyncRoot { get; }
        IProgress Progress { get; }
        ITimerFactory TimerFactory { get; }

        void TransitionTo(string destinationStep);
        void Exit(T result);
    }
}
