using System;

namespace IxvoRio.NWorkflow.Exceptions
{
    /// <summary>
    /// Base of the exceptions the workflow library throws.
    /// </summary>
    public class WorkflowException : Exception
    {
        public WorkflowException()
        {
        }

        public WorkflowException(string message) : base(message)
        {
        }

        public WorkflowException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
