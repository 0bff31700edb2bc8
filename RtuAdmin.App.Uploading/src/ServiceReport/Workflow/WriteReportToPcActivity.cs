/*
 * Writes the report read from the RTU to the PC. It takes the read activity's IFile, converts LF
 * line ends to CRLF and wraps the text in an in-memory file. That file goes to the service report
 * writer along with an empty standard error. The activity then sets Succeeded and reports
 * completion within Begin, so it finishes synchronously.
 */
using System;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Uploading.ServiceReport.Workflow
{
    public class WriteReportToPcActivity : IActivity<Outcome>
    {
        private readonly ITransactionActivity<IFile> _activityWithFileReadFromRtu;
        private readonly IServiceReportWriter _serviceReportWriter;
        private Outcome _outcome;


        public WriteReportToPcActivity(ITransactionActivity<IFile> activityWithFileReadFromRtu, IServiceReportWriter serviceReportWriter)
        {
            SyncRoot = new Object();
            _activityWithFileReadFromRtu = activityWithFileReadFromRtu;
            _serviceReportWriter = serviceReportWriter;
            _outcome = default(Outcome);
        }


        public void Cancel()
        {
        }


        public void OnEvent(object value)
        {
        }


        public object SyncRoot { get; private set; }


        public Outcome End()
        {
            return _outcome;
        }


        public void Begin(IActivityListener<Outcome> listener)
        {
            // The read activity must already have completed, since its Value holds the file read
            // from the RTU.
            var standardOutput = _activityWithFileReadFromRtu.Value;
            var standardError = new NullFile();
            var content = standardOutput.ReadAllText();
            // Line ends become Windows style, for example "a\nb" becomes "a\r\nb".
            using (var contentFile = new FileInMemory(content.Replace("\n", "\r\n"), "Report content"))
            {
                _serviceReportWriter.Write(Outcome.Succeeded, contentFile, standardError, 0);
            }
            _outcome = Outcome.Succeeded;
            // _outcome is set before completion is reported, so End returns Succeeded from then
            // on.
            listener.OnCompleted(this);
        }
    }
}
