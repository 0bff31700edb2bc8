/*
 * An exception type derived from WorkflowException, with the three usual constructors, each
 * forwarding its message and inner exception to the base.
 */
using System;

namespace IxvoRio.NWorkflow.Exceptions
{
    public class WorkflowConfigurationException : WorkflowException
    {
        public WorkflowConfigurationException(string message, System.Exception inner) : base(message, inner)
        {
        }

        public WorkflowConfigurationException()
        {
        }

        public WorkflowConfigurationException(string message) : base(message)
        {
        }
    }
}
