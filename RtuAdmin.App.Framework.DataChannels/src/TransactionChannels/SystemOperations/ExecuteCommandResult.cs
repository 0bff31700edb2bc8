/*
 * Holds the result of a remote command: its result text, standard output, standard error and exit
 * code.
 */
namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations
{
    public class ExecuteCommandResult
    {
        public string Result { get; set; }

        public string StandardError { get; set; }

        public string StandardOutput { get; set; }

        public int ExitCode { get; set; }
    }
}
