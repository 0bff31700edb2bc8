/*
 * Exposes a builder that gathers files for a download. GetFiles takes a completion listener, and
 * the properties report the gathered Files, the mode, and whether the run was cancelled or ended
 * in error.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework;
using RtuAdmin.App.RtuManagement;

namespace RtuAdmin.App.Downloading.IoC
{
    public interface IDownloadFilesBuilder
    {
        bool Cancelled { get; }

        Mode DownloadMode { get; }

        bool Error { get; }

        string ErrorMessage { get; }

        string FileErr { get; }

        List<DownloadFile> Files { get; }

        bool ProgressAvailable { get; }

        void GetFiles(ICompletedListener listener);
    }
}
