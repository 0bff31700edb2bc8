/*
 * Wraps a ProtocolEntity as a model. Initialise fetches the entity by token and passes it through
 * OnChange, which copies persistence id, owning RTU, type and processor id into the model inside
 * an update scope. OnChange also accepts an IRtuModel: a deleted RTU makes the protocol delete
 * itself, otherwise Rtu is re-bound. The setters write straight into the entity, mark the model
 * Dirty and raise PropertyChanged only when the value really changes.
 */
#region Imports

using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

#endregion

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public class ProtocolModel : ModelBase<IProtocolModel, ProtocolModel>, IProtocolModel
    {
        readonly IEntityRepositories _entityRepositories;
        readonly ILogger _logger;
        readonly IModelRepositories _repositories;
        /// <summary>
        /// Null until Initialise runs; Type and ProcessorId read and write it directly.
        /// </summary>
        ProtocolEntity _entity;
        IRtuModel _rtu;
        
        public ProtocolModel(IEntityRepositories entityRepositories, IModelRepositories repositories, ISubscriptionService subscriptionService, EntityToken token, ILogger logger)
            : base(repositories.Protocols, subscriptionService, token, logger)
        {
            _entityRepositories = entityRepositories;
            _repositories = repositories;
            _logger = logger.GetChild("Protocols");
        }

        protected override IEntity Entity { get { return _entity; } }

        public override void OnDeleted()
        {
            // The Deleted check keeps a second call from deleting the entity again.
            if (EntityState != EntityState.Deleted)
            {
                base.OnDeleted();
                _entityRepositories.Protocols.Delete(_entity);
            }
        }
        

        #region Rtu
        
        public IRtuModel Rtu     {
            get { return _rtu; }
            set
            {
                // value must not be null, because Equals is called on it; setting the same RTU
                // again returns here and leaves the state unchanged.
                if (value.Equals(_rtu))
                {
                    return;
                }
                EntityState = EntityState.Dirty;
                ChangeSubscription(ref _rtu, value);
                // The entity's Rtu is looked up from the entity repository, so the stored entity
                // points at the same RTU as the model.
                _entity.Rtu = _entityRepositories.Rtus.GetByReference(value);
                RaisePropertyChanged("Rtu");
            }
        }
        #endregion
        
        #region Type
        public RtuProtocolType Type
        {
            get { return _entity.Type; }
            set
            {
                // Only a real change writes the entity and marks the model Dirty; copying an equal
                // value changes nothing.
                if (value.Equals(_entity.Type))
                {
                    return;
                }
                _entity.Type = value;
                EntityState = EntityState.Dirty;
                RaisePropertyChanged("Type");
            }
        }
        #endregion
        
        #region ProcessorId
        public int ProcessorId
        {
            get { return _entity.ProcessorId; }
            set
            {
                if (value.Equals(_entity.ProcessorId))
                {
                    return;
                }
                _entity.ProcessorId = value;
                EntityState = EntityState.Dirty;
                RaisePropertyChanged("ProcessorId");
            }
        }
        #endregion

        public override void Initialise()
        {
            // Must run before any property is used. Passing the fetched entity through OnChange
            // reuses the normal update path. Because that is the same object as _entity, the Type
            // and ProcessorId setters see equal values and do not mark the model Dirty.
            _entity = _entityRepositories.Protocols.GetByToken(Token);
            OnChange(_entity);
        }

        public void Delete()
        {
            // Deletion goes through the model repository rather than straight to the entity; the
            // Deleted check skips models that are already gone.
            if (EntityState != EntityState.Deleted)
            {
                _logger.Trace("Deleting Protocol.");
                _repositories.Protocols.Delete(this);
            }
        }
        
        public override void OnChange(object state)
        {
            // Once deleted, the model ignores every notification, so a late update cannot re-dirty
            // it or bring it back.
            if (EntityState == EntityState.Deleted)
            {
                return;
            }
            var entity = state as ProtocolEntity;
            if (entity != null)
            {
                UpdateFrom(entity);
            }
            
            // The checks are separate, not else-if, so a state that is both kinds would be handled
            // both ways.
            var rtu = state as IRtuModel;
            if (rtu != null)
            {
                UpdateFrom(rtu);
            }
        }
        
        void UpdateFrom(IRtuModel rtu)
        {
			if (rtu == null)
			{
				return;
			}

            using (GetUpdateScope())
            {
                // If the owning RTU has been deleted, the protocol deletes itself. Otherwise Rtu
                // is assigned, which returns early when it is the same RTU.
                if (rtu.EntityState == EntityState.Deleted)
                {
                    Delete();
                }
                else
                {
					Rtu = rtu;
                }
            }
        }

        public override string ToString()
        {
            // The RTU goes into the text and the base string goes in the parentheses, swapping the
            // argument order.
            return string.Format("Protocol {1} ({0})", base.ToString(), Rtu);
        }
        
        void UpdateFrom(ProtocolEntity entity)
        {
            using (GetUpdateScope())
            {
                // Before Initialise there is no entity to write into, so updates are dropped.
                if (_entity == null)
                {
                    return;
                }
                if (entity.EntityState == EntityState.Deleted)
                {
                    Delete();
                    return;
                }
                PersistenceId = entity.PersistenceId;

                // The entity's RTU reference is resolved to the RTU model. If that lookup gives
                // null, UpdateFrom(IRtuModel) just returns.
                if (entity.Rtu != null)
                { 
                    UpdateFrom(_repositories.Rtus.GetByReference(entity.Rtu));
                }
                Type = entity.Type;
                ProcessorId = entity.ProcessorId;
            }
        }
    }
}
