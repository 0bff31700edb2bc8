/*
 * Creates backup point models wired to the injected subscription service, the user-backup model
 * repository, the backup point entity repository and the logger. The parameterless Create gives
 * each new model a fresh EntityToken, while the token overload wraps a token the caller supplies,
 * which lets a model be built for an existing entity. Both overloads ignore param.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Factories
{
    public class BackupRecordModelFactory : IEntityFactory<IBackupPointModel>
    {
        readonly IRepository<BackupPointEntity> _entityRepository;
        readonly ILogger _logger;
        readonly IBackupModelRepositories _repositories;
        readonly ISubscriptionService _subscriptionService;

        public BackupRecordModelFactory(IBackupModelRepositories repositories,
            IRepository<BackupPointEntity> entityRepository, ISubscriptionService subscriptionService, ILogger logger)
        {
            _repositories = repositories;
            _entityRepository = entityRepository;
            _subscriptionService = subscriptionService;
            _logger = logger;
        }

        public IBackupPointModel Create(object param = null)
        {
            return Create(new EntityToken(), null);
        }

        public IBackupPointModel Create(EntityToken token, object param = null)
        {
            // Each call returns a new model, but every model from this factory shares the same
            // repositories and subscription service.
            return new BackupPointModel(_subscriptionService, token, _repositories.UserBackups, _entityRepository, _logger);
        }
    }
}
