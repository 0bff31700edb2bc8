/*
 * One step of a workflow, which is entered and left, receives events and results, can be aborted,
 * and can start a timer with a time limit.
 */
using System;
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow.Steps
{
    public interface IStep
    { 
        string Name { get; }
        IProgress Progress { get; }
        Action OnProgressAction { get; }
        double OnProgressPercentage { get; }

        void Enter();
        void Leave();
        void OnEventFired(object eventValue);
        void SetResult(object result);
        void Abort();
        void StartTimer(TimeSpan timeLimit);
    }
}
