/*
 * Step with no behaviour: Name is empty, OnProgressAction is null, and Enter, Leave, OnEventFired,
 * Abort and StartTimer do nothing. Progress builds a fresh StepProgressMonitor over a
 * NullProgressListener on every read, so separate reads give separate objects. SetResult throws
 * WorkflowStateException.
 */
using System;
using IxvoRio.NWorkflow.Exceptions;
using IxvoRio.NWorkflow.ProgressMonitoring;
using NLog;

namespace IxvoRio.NWorkflow.Steps
{
    internal class NullStep : IStep
    {
        public string Name
        {
            get { return string.Empty; }
        }

        public IProgress Progress
        {
            get { return new StepProgressMonitor(new ProgressInfo(), new NullProgressListener(), this, false, LogManager.GetLogger("NWorkflow.Step")); }
        }

        public Action OnProgressAction
        {
            get { return null; }
        }

        public double OnProgressPercentage
        {
            get { return 0.01; }
        }

        public void Enter()
        {
        }

        public void Leave()
        {
        }

        public void OnEventFired(object eventValue)
        {
        }

        public void SetResult(object result)
        {
            throw new WorkflowStateException();
        }

        public void Abort()
        {
        }

        public void StartTimer(TimeSpan timeLimit)
        {
        }
    }
}
