using System.Collections.Generic;
using RtuAdmin.App.Framework.Files;


namespace RtuAdmin.App.Downloading.Workflows
{
    /// <summary>
    /// Holds the files for a job. Callers must set Files before building the workflow.
    /// </summary>
    public class DownloadJobDescriptor
    {
        /// <summary>
        /// Gets or sets the configuration files to download and update.
        /// </summary>
        public IList<IFile> Files { get; set; }
    }
}
