using System.CodeDom.Compiler;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Factories
{
    /// <summary>
    /// Factory for SlotEntity objects.
    /// </summary>
    [GeneratedCode("T4", "VS2012")]
    public class SlotEntityFactory : EntityFactoryBase<SlotEntity>
    {
        private readonly IEntityRepositories _repositories;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ILogger _logger;


        /// <summary>
        /// Constructor.
        /// </summary>
        public SlotEntityFactory(ISubscriptionService subscriptionService, IEntityRepositories repositories, ILogger logger)
        {
            _subscriptionService = subscriptionService;
            _repositories = repositories;
            _logger = logger;
        }
        
        /// <summary>
        /// Creates a new SlotEntity object
        /// with the specific token value.
        /// </summary>
        public override SlotEntity Create(EntityToken token, object param = null)
        {
            return new SlotEntity(_subscriptionService, _repositories, token, _logger);
        }
    }
}
