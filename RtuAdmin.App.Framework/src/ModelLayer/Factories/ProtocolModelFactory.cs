namespace RtuAdmin.App.Framework.ModelLayer.Factories
{
    using System.CodeDom.Compiler;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework.DataLayer;
    using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
    using RtuAdmin.App.Framework.LegacyInterop;
    using RtuAdmin.App.Framework.ModelLayer.Models;
    using RtuAdmin.App.Framework.ModelLayer.Repositories;
    using RtuAdmin.App.Framework.Subscriptions;

    [GeneratedCode("T4", "VS2012")]
    public class ProtocolModelFactory : IEntityFactory<IProtocolModel>
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly IModelRepositories _modelRepositories;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ILogger _logger;

        public ProtocolModelFactory(IEntityRepositories entityRepositories, IModelRepositories modelRepositories, ISubscriptionService subscriptionService, ILogger logger)
        {
            _entityRepositories = entityRepositories;
            _modelRepositories = modelRepositories;
            _subscriptionService = subscriptionService;
            _logger = logger;
        }

        public IProtocolModel Create(object param = null)
        {
            return Create(new EntityToken(), param);
        }

        public IProtocolModel Create(EntityToken token, object param = null)
        {
            return new ProtocolModel(_entityRepositories, _modelRepositories, _subscriptionService, token, _logger);
        }
    }
    [GeneratedCode("T4", "VS2012")]
    public class BackplaneModelFactory : IEntityFactory<IBackplaneModel>
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly IModelRepositories _modelRepositories;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ILogger _logger;

        public BackplaneModelFactory(IEntityRepositories entityRepositories, IModelRepositories modelRepositories, ISubscriptionService subscriptionService, ILogger logger)
        {
            _entityRepositories = entityRepositories;
            _modelRepositories = modelRepositories;
            _subscriptionService = subscriptionService;
            _logger = logger;
        }

        public IBackplaneModel Create(object param = null)
        {
            return Create(new EntityToken(), param);
        }

        public IBackplaneModel Create(EntityToken token, object param = null)
        {
            return new BackplaneModel(_entityRepositories, _modelRepositories, _subscriptionService, token, _logger);
        }
    }
    [GeneratedCode("T4", "VS2012")]
    public class SlotModelFactory : IEntityFactory<ISlotModel>
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly IModelRepositories _modelRepositories;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ILogger _logger;

        public SlotModelFactory(IEntityRepositories entityRepositories, IModelRepositories modelRepositories, ISubscriptionService subscriptionService, ILogger logger)
        {
            _entityRepositories = entityRepositories;
            _modelRepositories = modelRepositories;
            _subscriptionService = subscriptionService;
            _logger = logger;
        }

        public ISlotModel Create(object param = null)
        {
            return Create(new EntityToken(), param);
        }

        public ISlotModel Create(EntityToken token, object param = null)
        {
            return new Models.Security.SlotModel(_entityRepositories, _modelRepositories, _subscriptionService, token, _logger);
        }
    }
    [GeneratedCode("T4", "VS2012")]
    public class ComponentModelFactory : IEntityFactory<IComponentModel>
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly IModelRepositories _modelRepositories;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ILogger _logger;

        public ComponentModelFactory(IEntityRepositories entityRepositories, IModelRepositories modelRepositories, ISubscriptionService subscriptionService, ILogger logger)
        {
            _entityRepositories = entityRepositories;
            _modelRepositories = modelRepositories;
            _subscriptionService = subscriptionService;
            _logger = logger;
        }

        public IComponentModel Create(object param = null)
        {
            return Create(new EntityToken(), param);
        }

        public IComponentModel Create(EntityToken token, object param = null)
        {
            return new ComponentModel(_entityRepositories, _modelRepositories, _subscriptionService, token, _logger);
        }
    }
    [GeneratedCode("T4", "VS2012")]
    public class PortModelFactory : IEntityFactory<IPortModel>
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly IModelRepositories _modelRepositories;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ILogger _logger;

        public PortModelFactory(IEntityRepositories entityRepositories, IModelRepositories modelRepositories, ISubscriptionService subscriptionService, ILogger logger)
        {
            _entityRepositories = entityRepositories;
            _modelRepositories = modelRepositories;
            _subscriptionService = subscriptionService;
            _logger = logger;
        }

        public IPortModel Create(object param = null)
        {
            return Create(new EntityToken(), param);
        }

        public IPortModel Create(EntityToken token, object param = null)
        {
            return new PortModel(_entityRepositories, _modelRepositories, _subscriptionService, token, _logger);
        }
    }
    [GeneratedCode("T4", "VS2012")]
    public class PortPassThruModelFactory : IEntityFactory<IPortPassThruModel>
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly IModelRepositories _modelRepositories;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ILogger _logger;

        public PortPassThruModelFactory(IEntityRepositories entityRepositories, IModelRepositories modelRepositories, ISubscriptionService subscriptionService, ILogger logger)
        {
            _entityRepositories = entityRepositories;
            _modelRepositories = modelRepositories;
            _subscriptionService = subscriptionService;
            _logger = logger;
        }

        public IPortPassThruModel Create(object param = null)
        {
            return Create(new EntityToken(), param);
        }

        public IPortPassThruModel Create(EntityToken token, object param = null)
        {
            return new PortPassThruModel(_entityRepositories, _modelRepositories, _subscriptionService, token, _logger);
        }
    }
}
