/*
 * Polls the RTU for its rebooted-flag file by reading it through a ReadFileActivity, and repeats
 * the read until the file exists and has content.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Downloading.Workflows.Activities
{
    class MonitorForRtuRebootedActivity : ActivityUsingTransactionBase<Outcome, IFile>
    {
        public MonitorForRtuRebootedActivity(IDataChannel dataChannel, Cp30UpdaterInfo cp30UpdaterFiles) : 
            base(dataChannel, new ReadFileActivity(dataChannel, cp30UpdaterFiles.RebootedFlagFilePath))
        {
        }

        /// <summary>
        /// A successful read of a null, missing or zero-length file requests another read and stays
        /// InProgress; a non-empty file gives Success. Any other transaction outcome also returns
        /// InProgress, with no repeat requested here.
        /// </summary>
        protected override Outcome OnTransactionCompleted(Outcome transactionOutcome, IFile file)
        {
            var outcome = Outcome.InProgress;

            if (transactionOutcome == Outcome.Success)
            {
                if (file == null || !file.Exists || file.Length == 0)
                {
                    RepeatTransaction();
                }
                else
                {
                    outcome = Outcome.Success;
                }
            }
            return outcome;
        }
    }
}
