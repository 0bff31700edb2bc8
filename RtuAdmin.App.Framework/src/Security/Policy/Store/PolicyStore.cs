using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Security.Persistence;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.Security.Policy.Store
{
    /// <summary>
    /// The policies kept in the current user's local policy store, one encrypted file per policy
    /// id, each read and written through PolicyInLocalStorePersistence.
    /// </summary>
    public class PolicyStore : RepositoryBase<PolicyStorePolicyEntity>, IPolicyStorePolicyEntityRepository
    {
        private readonly IClock _clock = new Clock();
        private readonly Dictionary<EntityToken, PolicyMergeStrategy> _documents = new Dictionary<EntityToken, PolicyMergeStrategy>();

        public PolicyStore(ILogger logger)
            : this(new SubscriptionService(logger), logger.GetChild("PolicyStore"))
        {
        }

        private PolicyStore(ISubscriptionService subscriptionService, ILogger logger)
            : base(new ChangeBroadcaster<IRepository<PolicyStorePolicyEntity>>(), new PolicyStorePolicyEntityFactory(subscriptionService), logger)
        {
        }

        public void Load()
        {
            using (GetUpdateScope())
            {
                foreach (var file in new ApplicationFolders().PolicyStore.EnumerateFiles().ToArray())
                {
                    var strategy = new PolicyMergeStrategy(_clock, Logger);
                    strategy.Reset(new XDocument(new XElement("policies", new XElement("policy", new XAttribute("id", file.Name)))));
                    strategy.Reset(GetPersistence(strategy).Read());

                    var entity = InsertNew(strategy.Policy);
                    _documents.Add(entity.Token, strategy);
                }
                Logger.Debug("{0} policies in the policy store.", _documents.Count);
            }
        }

        public void Save()
        {
            foreach (var entity in GetAll().Where(x => _documents.ContainsKey(x.Token)))
            {
                var strategy = _documents[entity.Token];
                GetPersistence(strategy).Write(strategy.Document);
            }
        }

        private PolicyInLocalStorePersistence GetPersistence(PolicyMergeStrategy strategy)
        {
            return new PolicyInLocalStorePersistence(strategy, new AesEncryption(), Logger);
        }

        private class PolicyStorePolicyEntityFactory : EntityFactoryBase<PolicyStorePolicyEntity>
        {
            private readonly ISubscriptionService _subscriptionService;

            public PolicyStorePolicyEntityFactory(ISubscriptionService subscriptionService)
            {
                _subscriptionService = subscriptionService;
            }

            public override PolicyStorePolicyEntity Create(EntityToken token, object param = null)
            {
                return new PolicyStorePolicyEntity(_subscriptionService, token, (PolicyXml) param);
            }
        }
    }
}
