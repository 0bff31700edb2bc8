using System.CodeDom.Compiler;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Factories
{
    /// <summary>
    /// Factory for PortPassThruEntity objects.
    /// </summary>
    [GeneratedCode("T4", "VS2012")]
    public class PortPassThruEntityFactory : EntityFactoryBase<PortPassThruEntity>
    {
        private readonly IEntityRepositories _repositories;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ILogger _logger;


        /// <summary>
        /// Constructor.
        /// </summary>
        public PortPassThruEntityFactory(ISubscriptionService subscriptionService, IEntityRepositories repositories, ILogger logger)
        {
            _subscriptionService = subscriptionService;
            _repositories = repositories;
            _logger = logger;
        }
        
        /// <summary>
        /// Creates a new PortPassThruEntity object
        /// with the specific token value.
        /// </summary>
        public override PortPassThruEntity Create(EntityToken token, object param = null)
        {
            return new PortPassThruEntity(_subscriptionService, _repositories, token, _logger);
        }
    }
}
