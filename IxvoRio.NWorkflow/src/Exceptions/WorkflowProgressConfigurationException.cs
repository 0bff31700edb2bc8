namespace IxvoRio.NWorkflow.Exceptions
{
    /// <summary>
    ///     Thrown for illegal progress monitor configurations
    /// </summary>
    public class WorkflowProgressConfigurationException : WorkflowException
    {
        /// <summary>
        /// Raised when a progress layout is defined illegally, such as duplicate step names or a
        /// second flow definition.
        /// </summary>
        public WorkflowProgressConfigurationException()
        {
        }

        public WorkflowProgressConfigurationException(string message) : base(message)
        {
        }
    }

    /// <summary>
    ///     Thrown for illegal workflow states.
    /// </summary>
    public class WorkflowStateException : WorkflowException
    {
        public WorkflowStateException()
        {
        }
    }
}
