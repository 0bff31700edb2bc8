/*
 * Extends IEntity with a backup point's id, time, project, policy, user, folder and application
 * version. Only Description and PolicyName have setters, and LoadFrom takes a BackupPointEntity.
 */
using System;
using System.IO;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.Security.Policy;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IBackupPointModel : IEntity
    {
        string Id { get; }

        DateTime TimeUtc { get; }

        string Description { get; set; }

        string ProjectName { get; }

        PolicyId PolicyId { get; }

        string UserName { get; }

        string PolicyName { get; set; }

        DirectoryInfo BackupFolder { get; }

        string ApplicationVersion { get; }

        void LoadFrom(BackupPointEntity entity);
    }
}
