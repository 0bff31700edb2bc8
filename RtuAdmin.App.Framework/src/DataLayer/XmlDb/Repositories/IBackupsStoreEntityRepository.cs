using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Repositories
{
    /// <summary>
    /// The backup points of one category of the backup service, kept in step with the service.
    /// </summary>
    public interface IBackupsStoreEntityRepository : IEntityRepository<BackupPointEntity>, IChangeListener<IBackupService>
    {
        void Load();
        void Save();
    }
}
