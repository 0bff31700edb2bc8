/*
 * Builds a pair of backup repositories for the "User" store category: an entity repository over
 * the backup service, and a model repository whose models are made from those entities. This
 * object listens to the entity repository and, on every change, brings the model repository into
 * line with it. Load loads the entities before the models, and Save persists only the entity
 * repository.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Factories;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Repositories;
using RtuAdmin.App.Framework.ModelLayer.Factories;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public class BackupModelRepositories : RepositoryBase<IBackupPointModel>, IBackupModelRepositories, IChangeListener<IRepository<BackupPointEntity>>
    {
        public const string UsersStoreCategory = "User";
        private readonly BackupsEntityRepository _entitiesRepository;
        private readonly BackupRecordModelRepository _modelsRepository;


        public BackupModelRepositories(IBackupService backupService, ILogger logger)
            : base(new ChangeBroadcaster<IRepository<IBackupPointModel>>(), null, logger.GetChild("Backups"))
        {
            // One subscription service is shared by the entity and model factories.
            var subscriptionService = new SubscriptionService(logger);
            _entitiesRepository = new BackupsEntityRepository(new ChangeBroadcaster<IRepository<BackupPointEntity>>(), new BackupRecordEntityFactory(subscriptionService), backupService, UsersStoreCategory, Logger);
            _modelsRepository = new BackupRecordModelRepository(new ChangeBroadcaster<IRepository<IBackupPointModel>>(), new BackupRecordModelFactory(this, _entitiesRepository, subscriptionService, Logger), _entitiesRepository, Logger);
            // Registered only after both repositories exist, so OnChange always has a model
            // repository to synchronise.
            _entitiesRepository.AddListener(this);

            UserBackups = _modelsRepository;
        }


        public IRepository<IBackupPointModel> UserBackups { get; private set; }


        public void Save()
        {
            _entitiesRepository.Save();
        }


        public void OnChange(IRepository<BackupPointEntity> state)
        {
            // A new synchroniser is created for each change notification.
            var repositoryUpdater = new RepositorySynchroniser<IBackupPointModel, BackupPointEntity>(_modelsRepository, _entitiesRepository, Logger);
            repositoryUpdater.Synchronise();
        }


        public void Load()
        {
            // Entities load first because the models are built from them.
            _entitiesRepository.Load();
            _modelsRepository.Load();
        }
    }
}
