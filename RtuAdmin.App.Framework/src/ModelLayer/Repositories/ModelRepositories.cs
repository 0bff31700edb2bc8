/*
 * Builds and owns one model repository for each kind of RTU item: protocols, backplanes, slots,
 * components, ports, port pass-throughs and RTUs. Each one is fed by its matching entity
 * repository and a factory that gets this object, so models can reach their sibling repositories.
 * This object listens to every repository it creates and rebroadcasts any change as one
 * notification about itself. Load fills RTUs first and then the rest, and restore-point calls are
 * passed to the entity repositories. Delete dispatches on the item's runtime interfaces.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Factories;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Collections;
using Zalnemex.Utilities.Logging;

#endregion

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public class ModelRepositories : RepositoriesBase, IModelRepositories,
        IChangeListener<IRepository<IProtocolModel>>,
        IChangeListener<IRepository<IBackplaneModel>>,
        IChangeListener<IRepository<ISlotModel>>,
        IChangeListener<IRepository<IComponentModel>>,
        IChangeListener<IRepository<IPortModel>>,
        IChangeListener<IRepository<IPortPassThruModel>>,
        IChangeListener<IRepository<IRtuModel>>
    {
        /// <summary>
        /// Receives the combined notification; the AddListener, RemoveListener and Close members
        /// below forward to it.
        /// </summary>
        readonly ChangeBroadcaster<IModelRepositories> _changeBroadcaster;
        readonly IEntityRepositories _entityRepositories;
        readonly ISecurityPolicyModel _securityPolicy;
        readonly ILogger _logger;

        public ModelRepositories(IEntityRepositories entityRepositories, ISecurityPolicyModel securityPolicy, ISubscriptionService subscriptionService, ChangeBroadcaster<IModelRepositories> changeBroadcaster, IProject project, IClock clock, ILogger logger)
        {
            _entityRepositories = entityRepositories;
            _securityPolicy = securityPolicy;
            _changeBroadcaster = changeBroadcaster;
            _logger = logger.GetChild("Models");

            // Entity-repository notifications are held while the model repositories are created
            // and subscribed, including Rtus inside Initialises. They are resumed only at the end
            // of the constructor.
            entityRepositories.SuspendNotifications();

            // Each repository registers this object as its listener, so any change comes back
            // through the explicit OnChange handlers below.
            Protocols = new ProtocolModelRepository(CreateStateBroadcaster<IProtocolModel>(), new ProtocolModelFactory(_entityRepositories, this, subscriptionService, _logger), _entityRepositories.Protocols, _logger);
            Protocols.AddListener(this);
            Backplanes = new BackplaneModelRepository(CreateStateBroadcaster<IBackplaneModel>(), new BackplaneModelFactory(_entityRepositories, this, subscriptionService, _logger), _entityRepositories.Backplanes, _logger);
            Backplanes.AddListener(this);
            Slots = new SlotModelRepository(CreateStateBroadcaster<ISlotModel>(), new SlotModelFactory(_entityRepositories, this, subscriptionService, _logger), _entityRepositories.Slots, _logger);
            Slots.AddListener(this);
            Components = new ComponentModelRepository(CreateStateBroadcaster<IComponentModel>(), new ComponentModelFactory(_entityRepositories, this, subscriptionService, _logger), _entityRepositories.Components, _logger);
            Components.AddListener(this);
            Ports = new PortModelRepository(CreateStateBroadcaster<IPortModel>(), new PortModelFactory(_entityRepositories, this, subscriptionService, _logger), _entityRepositories.Ports, _logger);
            Ports.AddListener(this);
            PortPassThrus = new PortPassThruModelRepository(CreateStateBroadcaster<IPortPassThruModel>(), new PortPassThruModelFactory(_entityRepositories, this, subscriptionService, _logger), _entityRepositories.PortPassThrus, _logger);
            PortPassThrus.AddListener(this);

            // Creates Rtus and SeFTAs and sets SecurityPolicy. IsDirty and Load read all three, so
            // this has to run inside the constructor.
            Initialises(subscriptionService, project, clock);

            entityRepositories.ResumeNotifications();
        }

        #region Implementation of IChangeListener<IModelRepositories>

        /// <summary>
        /// Every repository-specific handler calls this with this object, so listeners learn that
        /// something changed but not which repository it was.
        /// </summary>
        public void OnChange(IModelRepositories state)
        {
            _changeBroadcaster.OnChange(state);
        }

        #endregion

        #region Implementation of IChangeBroadcaster<IModelRepositories>

        public void AddListener(IChangeListener<IModelRepositories> listener)
        {
            _changeBroadcaster.AddListener(listener);
        }

        public void RemoveListener(IChangeListener<IModelRepositories> listener)
        {
            _changeBroadcaster.RemoveListener(listener);
        }

        public void Close()
        {
            _changeBroadcaster.Close();
        }

        #endregion

        #region IModelRepositories Members

        public IModelFromDbEntityRepository<IProtocolModel> Protocols { get; private set; }
        /// <summary>
        /// Each of these handlers drops the repository argument and raises the combined
        /// notification.
        /// </summary>
        void IChangeListener<IRepository<IProtocolModel>>.OnChange(IRepository<IProtocolModel> state)
        {
            OnChange(this);
        }
        public IModelFromDbEntityRepository<IBackplaneModel> Backplanes { get; private set; }
        void IChangeListener<IRepository<IBackplaneModel>>.OnChange(IRepository<IBackplaneModel> state)
        {
            OnChange(this);
        }
        public IModelFromDbEntityRepository<ISlotModel> Slots { get; private set; }
        void IChangeListener<IRepository<ISlotModel>>.OnChange(IRepository<ISlotModel> state)
        {
            OnChange(this);
        }
        public IModelFromDbEntityRepository<IComponentModel> Components { get; private set; }
        void IChangeListener<IRepository<IComponentModel>>.OnChange(IRepository<IComponentModel> state)
        {
            OnChange(this);
        }
        public IModelFromDbEntityRepository<IPortModel> Ports { get; private set; }
        void IChangeListener<IRepository<IPortModel>>.OnChange(IRepository<IPortModel> state)
        {
            OnChange(this);
        }
        public IModelFromDbEntityRepository<IPortPassThruModel> PortPassThrus { get; private set; }
        void IChangeListener<IRepository<IPortPassThruModel>>.OnChange(IRepository<IPortPassThruModel> state)
        {
            OnChange(this);
        }

        /// <summary>
        /// Loads the six non-RTU repositories in a fixed order. Load calls this only after Rtus has
        /// been loaded, so RTU lookups made while models initialise, such as a protocol resolving
        /// its RTU by reference, can find it.
        /// </summary>
        void LoadGenerated()
        {
            Protocols.Load<ProtocolEntity>(_entityRepositories.Protocols);
            Backplanes.Load<BackplaneEntity>(_entityRepositories.Backplanes);
            Slots.Load<SlotEntity>(_entityRepositories.Slots);
            Components.Load<ComponentEntity>(_entityRepositories.Components);
            Ports.Load<PortEntity>(_entityRepositories.Ports);
            PortPassThrus.Load<PortPassThruEntity>(_entityRepositories.PortPassThrus);
        }

        #endregion

        #region IRestorableRepositories Members

        /// <summary>
        /// Restore points live only at the entity layer; the model repositories themselves hold no
        /// snapshot.
        /// </summary>
        public void SetRestorePoint()
        {
            _entityRepositories.SetRestorePoint();
        }

        public void DiscardRestorePoint()
        {
            _entityRepositories.DiscardRestorePoint();
        }

        public void RestoreFromLastRestorePoint()
        {
            _entityRepositories.RestoreFromLastRestorePoint();
        }

        #endregion

        #region implementation of IChangeListener<IRepository<T>>

        void IChangeListener<IRepository<IRtuModel>>.OnChange(IRepository<IRtuModel> state)
        {
            OnChange(this);
        }

        #endregion

        #region Implementation of IModelRepositories

        public IRepository<ISeFtaModel> SeFTAs { get; private set; }

        public IModelFromDbEntityRepository<IRtuModel> Rtus { get; private set; }

        public ISecurityPolicyModel SecurityPolicy { get; private set; }

        /// <summary>
        /// True if the security policy, the RTU repository or the SeFTA repository is dirty; the
        /// other six repositories are not checked here.
        /// </summary>
        public bool IsDirty { get { return SecurityPolicy.IsDirty || Rtus.IsDirty || SeFTAs.IsDirty; } }

        public void Delete(object item)
        {
            // The dispatch table is rebuilt on every call. Every entry whose type the item
            // implements runs, so an item that implements two of these interfaces gets both
            // actions, and one that matches none is ignored. item must not be null because GetType
            // is called on it.
            var actionsByModelBase = new Dictionary<Type, Action<object>>
                                     {
                                         {typeof (IRtuModel), x => Rtus.Delete((IRtuModel) x)},
                                         {typeof (IUserModel), x => ConditionallyDeleteUser((IUserModel) x)},
                                         {typeof (IRoleModel), x => ConditionallyDeleteRole((IRoleModel) x)},
                                         {typeof (ISeFtaModel), x => DeleteFta((ISeFtaModel) x)}
                                     };
            foreach (var action in actionsByModelBase.Where(action => action.Key.IsAssignableFrom(item.GetType())))
            {
                action.Value(item);
            }
        }

        void DeleteFta(ISeFtaModel model)
        {
            SeFTAs.Delete(model);
        }

        public void Load()
        {
            using (new ScopeTimeLogger(_logger.Debug, "Loading repositories"))
            {
                // RTUs are loaded first so that child models loaded next can resolve their owning
                // RTU.
                Rtus.Load<RtuEntity>(_entityRepositories.Rtus);
                LoadGenerated();
                // Clears the dirty flag after loading, so a freshly loaded project does not report
                // SeFTA changes.
                SeFTAs.IsDirty = false;
            }
        }

        void Initialises(ISubscriptionService subscriptionService, IProject project, IClock clock)
        {
            SecurityPolicy = _securityPolicy;
            // The RTU repository also gets this object as its own argument, besides the factory.
            Rtus = new RtuModelRepository(CreateStateBroadcaster<IRtuModel>(), new RtuModelFactory(project, this, subscriptionService, _entityRepositories, _logger), this, _entityRepositories.Rtus, _logger);
            Rtus.AddListener(this);
            // SeFTAs is a NullRepository here.
            SeFTAs = new NullRepository<ISeFtaModel>();
        }

        void ConditionallyDeleteUser(IUserModel model)
        {
            // A non-permanent user is only flagged Deleted here; a permanent user is left alone
            // and a warning with its user name is logged.
            if (model.NotPermanent)
            {
                model.Deleted = true;
                return;
            }
            _logger.Warn("Attempt to delete a permanent user '{0}'.", model.UserName);
        }

        void ConditionallyDeleteRole(IRoleModel model)
        {
            // Same rule as for users: non-permanent roles are flagged Deleted, and permanent roles
            // only produce a warning with the role name.
            if (model.NotPermanent)
            {
                model.Deleted = true;
                return;
            }
            _logger.Warn("Attempt to delete a permanent role '{0}'.", model.Name);
        }
        #endregion
    }
}
