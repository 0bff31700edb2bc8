/*
 * Application-wide operations for binding. Project commands are exposed as ICommand, upload
 * commands are grouped behind Upload, and the remaining actions are exposed as IWinformCommand.
 */
using System.Windows.Input;
using NWorkflow = IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.Binding;

namespace RtuAdmin.App.Framework
{
    public interface IApplicationOperations
    {
        ICommand RestoreProjectCommand { get; }
        ICommand OpenProjectCommand { get; }
        ICommand CompressToFileCommand { get; }

        IUploadService Upload { get; }

        IWinformCommand ShowConnectionSettingsCommand { get; }
        IWinformCommand ExportLogFilesCommand { get; }
        IWinformCommand BackupProjectWinFormCommand { get; }
        IWinformCommand AddFtaWinformCommand { get; }
    }
}
