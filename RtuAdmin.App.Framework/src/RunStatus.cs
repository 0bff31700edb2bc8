namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// The state of a running view or runner, and its result once it has stopped.
    /// </summary>
    public class RunStatus
    {
        public RunningState State { get; set; }

        public RunResult Result { get; set; }
    }
}
