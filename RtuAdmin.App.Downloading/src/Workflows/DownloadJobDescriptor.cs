/*
 * Holds the mutable state of one download job: the files to send, whether updater progress can be
 * shown, and an OutcomeOnUnableToReconnect value.
 */
using System.Collections.Generic;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Files;

namespace RtuAdmin.App.Downloading.Workflows
{
    public class DownloadJobDescriptor
    {
        public DownloadJobDescriptor()
        {
            Files = new List<IFile>();
            ProgressAvailable = true;
        }

        public IList<IFile> Files { get; private set; }

        public Outcome OutcomeOnUnableToReconnect { get; set; }
        public bool ProgressAvailable { get; set; }
    }
}
