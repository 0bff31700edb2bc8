/*
 * Creates backup point entities with a new or given token; both overloads ignore the param.
 */
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Factories
{
    public class BackupRecordEntityFactory : IEntityFactory<BackupPointEntity>
    {
        private readonly ISubscriptionService _subscriptionService;

        public BackupRecordEntityFactory(ISubscriptionService subscriptionService)
        {
            _subscriptionService = subscriptionService;

        }
        public BackupPointEntity Create(object param = null)
        {
            // A new token is made here and the param is not passed on.
            return Create(new EntityToken());
        }

        public BackupPointEntity Create(EntityToken token, object param = null)
        {
            var entity = new BackupPointEntity(_subscriptionService, token);
            return entity;
        }
    }
}
