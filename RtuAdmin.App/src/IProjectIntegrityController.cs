/*
 * Contract for backups: a pre-save backup and a full backup of a given project directory, each
 * returning an IFileRestorePoint, plus Close.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using RtuAdmin.App.Framework.Annotations;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities.Backups;

namespace RtuAdmin.App
{
    public interface IProjectIntegrityController
    {
        IFileRestorePoint PreSaveBackup();

        IFileRestorePoint FullBackup(DirectoryInfo projectDirectory);

        void Close();
    }
}
