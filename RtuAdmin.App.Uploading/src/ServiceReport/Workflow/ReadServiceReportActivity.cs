/*
 * Runs a diagnostics script on the RTU as a data-channel transaction and saves its output as a
 * service report. The base class is given the data channel and a nested activity that issues the
 * command; the base then calls the two overrides here, one for byte-count progress and one on
 * completion. On completion, captured standard output and standard error are turned into in-memory
 * files and passed to the report writer with the exit code. The transaction outcome is returned
 * unchanged, so the writer sees failed runs too.
 */
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.SystemOperations;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    internal class ReadServiceReportActivity : ActivityUsingTransactionBase<Outcome, ExecuteCommandResult>
    {
        /// <summary>
        /// Assumed upper bound used only to scale progress; output larger than this still
        /// completes.
        /// </summary>
        private const int MaxUploadBytes = 10000000;
        private readonly ILogger _logger;
        private readonly IServiceReportWriter _writer;

        public ReadServiceReportActivity(IDataChannel dataChannel, IServiceReportWriter writer, ILogger logger) : base(dataChannel, new GenerateServiceReportActivity(dataChannel))
        {
            _writer = writer;
            _logger = logger;
        }

        protected override void OnTransactionProgress(IActivityProgress progress)
        {
            // Fraction of the assumed cap, e.g. 2,500,000 bytes read gives 0.25; more than
            // 10,000,000 bytes gives a value above 1.
            var p = (double) progress.Completed/MaxUploadBytes;
            Listener.OnProgress(new ProgressInfo
                                {
                                    ProgressAvailable = false,
                                    Message = $"Read {(int) progress.Completed:###,###,###} bytes.",
                                    Completed = p,
                                    StartingWeight = MaxUploadBytes,
                                    Total = MaxUploadBytes
                                });
        }

        protected override Outcome OnTransactionCompleted(Outcome transactionOutcome, ExecuteCommandResult result)
        {
            try
            {
                if (transactionOutcome != Outcome.Success)
                {
                    _logger.Warn("Service report upload completed. Transaction {0}.", transactionOutcome);
                }

                // With no result the content is empty and, because of the null check below,
                // nothing is written.
                var content = result == null ? string.Empty : result.StandardOutput;
                _logger.Info("Read service report. {0} characters.", content.Length, transactionOutcome);
                // Converts line endings to CRLF, e.g. "a\nb" becomes "a\r\nb".
                using (var reportFile = new FileInMemory(content.Replace("\n", "\r\n"), "Report content"))
                {
                    // The writer is only called when a command result exists, whatever the
                    // transaction outcome.
                    if (result != null)
                    {
                        using (var errorFile = new FileInMemory(result.StandardError.Replace("\n", "\r\n"), "Report errors"))
                        {
                            _writer.Write(transactionOutcome, reportFile, errorFile, result.ExitCode);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                _logger.ErrorException("Exception thrown while formatting service report.", ex);
                // Rethrows after logging so the failure still reaches the workflow with its
                // original stack trace.
                throw;
            }
            return transactionOutcome;
        }

        /// <summary>
        /// Transaction activity whose only job is to start the diagnostics command; its result type
        /// feeds OnTransactionCompleted.
        /// </summary>
        private class GenerateServiceReportActivity : WorkflowTransactionActivityBase<ExecuteCommandResult>
        {
            private const string DiagScript = "/sbin/diag.sh";
            private readonly IDataChannel _dataChannel;

            public GenerateServiceReportActivity(IDataChannel dataChannel)
            {
                _dataChannel = dataChannel;
            }

            protected override void Begin()
            {
                // Passes this activity as the callback, so the command's result and progress come
                // back through the transaction base.
                _dataChannel.SystemOperations.ExecuteCommand(DiagScript, this);
            }
        }
    }
}
