/*
 * Activity that polls the updater's status file on the RTU and turns its text into progress and a
 * final outcome. Each completed read arrives in OnTransactionCompleted. The text is compared with
 * the previous read, and only changed text is logged and shown as progress. A status starting with
 * "2" ends with Continue and one starting with "9" ends with Aborted. Any other text calls
 * RepeatTransaction to read the file again. ExtractMessage and GetProgressFromPrefix turn a
 * numeric prefix such as "120" into a progress fraction and strip that prefix from the displayed
 * message.
 */
using System;
using System.Collections.Generic;
using IxvoRio.NWorkflow;
using IxvoRio.NWorkflow.ProgressMonitoring;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Models;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    internal class MonitorUpdaterForCompletedSignalActivity : ActivityUsingTransactionBase<Outcome, IFile>
    {
        private readonly ILogger _logger;
        private readonly ProgressInfo _progress;
        private readonly IWorkflowReportListener _reportListener;
        /// <summary>
        /// Holds the previous status text so that unchanged reads produce no log lines or progress
        /// events. It starts empty, so the first read of an empty or missing file is also treated
        /// as unchanged.
        /// </summary>
        private string _lastContents = string.Empty;

        public MonitorUpdaterForCompletedSignalActivity(IDataChannel dataChannel,
            ITransactionActivity<IFile> readUpdaterStatusFileActivity,
            IWorkflowReportListener reportListener, ILogger logger) 
            : base(dataChannel, readUpdaterStatusFileActivity)
        {
            _logger = logger;
            _reportListener = reportListener;
            _progress = new ProgressInfo();
        }
        
        protected override Outcome OnTransactionCompleted(Outcome transactionOutcome, IFile file)
        {
            // Repeat is returned both when the read failed and when the status is still in
            // progress.
            var userOutcome = Outcome.Repeat;

            if (transactionOutcome == Outcome.Continue)
            {
                // A null file is treated as empty text, and trimming removes the leading space the
                // updater puts before low codes such as " 0".
                var contents = file == null ? string.Empty : file.ReadAllText().Trim();
                if (!_lastContents.Equals(contents, StringComparison.InvariantCulture))
                {
                    _lastContents = contents;
                    _logger.Debug("Updater status: '{0}'", contents);
                    var description = contents;

                    // Only text starting with a digit is parsed. If parsing fails, for example
                    // "12x Step", the error is logged and the raw text is shown as the
                    // description.
                    var beginsWithNumber = contents.Length > 0 && char.IsNumber(contents[0]);
                    if (beginsWithNumber)
                    {
                        try
                        {
                            description = ExtractMessage(contents);
                        }
                        catch (Exception exception)
                        {
                            _logger.ErrorException("Extracting prefix from update.txt", exception);
                        }
                    }
                    _progress.Message = description;

                    Listener.OnProgress(_progress);
                }

                // Any text starting with "2" counts as complete, for example "200 Completed". This
                // includes "299 Reboot command", which SendUpdaterRebootCommandActivity writes to
                // the same feedback file path.
                if (contents.StartsWith("2"))
                {
                    _logger.Info("Updater has completed with status: '{0}'.", contents);
                    userOutcome = Outcome.Continue;
                }
                else if (contents.StartsWith("9"))
                {
                    // The report carries the text without its numeric prefix, so "921 Md5 update
                    // wrong number of sum files" is reported as "Md5 update wrong number of sum
                    // files". Parsing the prefix also sets progress to 1.0.
                    _logger.Warn("Download failed, updater returned error message '{0}'", contents);
                    _reportListener.Report(new WorkflowReport
                    {
                        Outcome = Outcome.Aborted,
                        Message = ExtractMessage(contents)
                    });
                    userOutcome = Outcome.Aborted;
                }
                else
                {
                    // updater feedback did not match expected completed pattern, keep watching the update feedback file 
                    RepeatTransaction();
                }
            }

            return userOutcome;
        }

        private string ExtractMessage(string contents)
        {
            // Takes everything before the first space as the numeric prefix. For "120 ApplyAudit:
            // OK" this sets Completed to 0.2 and returns "ApplyAudit: OK".
            var prefix = contents.Split(' ')[0];
            _progress.Completed = GetProgressFromPrefix(int.Parse(prefix));
            return contents.Substring(prefix.Length).Trim();
        }


        /// <summary>
        /// <![CDATA[
        /// [Done]
        ///  0 Cp30ToolUpdater Starting
        ///100 Watchdog Starting
        ///101 WaitForAuditFile Starting
        ///110 ApplyAudit: Started
        ///120 ApplyAudit: OK
        ///122 RunTars
        ///123 RunTars: AppFS Updated
        ///130 RunTars: OK
        ///140 StartAPos
        ///141 StartAPos: OK
        ///200 Completed
        ///
        ///[Error]   Update failed (see more specific message above for reason)
        ///900
        ///911
        ///912
        ///913
        ///914
        ///915
        ///921 Md5 update wrong number of sum files
        ///931 Md5 device File Not Found
        ///999
        /// ]]>
        /// </summary>
        private double GetProgressFromPrefix(int prefix)
        {
            // Negative prefixes map to no progress.
            if (prefix < 0)
            {
                return 0.0;
            }

            // Maps each known status code to a progress fraction. The lookup below walks the
            // entries in the order written, so keys must stay in ascending order.
            var progressByPrefix = new Dictionary<int, double>
            {
                {100, 0.02},
                {101, 0.04},
                {110, 0.1},
                {120, 0.2},
                {122, 0.25},
                {123, 0.3},
                {130, 0.35},
                {140, 0.95},
                {141, 0.97},
                {200, 1.0}
            };

            // Interpolation starts from code 0 at progress 0.0, so a code below 100 such as 50
            // gives 50/100 × 0.02 = 0.01.
            var lastProgress = 0.0;
            var lastPrefix = 0;
            foreach (var message in progressByPrefix)
            {
                if (prefix == message.Key)
                {
                    return message.Value;
                }

                // Between two known codes the progress is interpolated linearly. For code 125,
                // lying between 123 (0.3) and 130 (0.35), it is 0.3 + (2/7) × 0.05 ≈ 0.314.
                if (prefix < message.Key)
                {
                    var scale = message.Value - lastProgress;
                    var progressBetween = (double) (prefix - lastPrefix)/(message.Key - lastPrefix);
                    return lastProgress + progressBetween*scale;
                }

                lastProgress = message.Value;
                lastPrefix = message.Key;
            }

            // Codes above 200, including every 9xx error code, give full progress.
            return 1.0;
        }
    }
}
