/*
 * Models a backplane that belongs to one RTU and mirrors the BackplaneEntity found by the model's
 * token. Initialise loads that entity and must run before the Rtu setter, which writes through to
 * it. OnChange accepts either the entity or an RTU model, and a deleted one of either makes the
 * backplane delete itself through its repository.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public class BackplaneModel : ModelBase<IBackplaneModel, BackplaneModel>, IBackplaneModel
    {
        private readonly IEntityRepositories _entityRepositories;
        private readonly ILogger _logger;
        private readonly IModelRepositories _repositories;
        private BackplaneEntity _entity;
        private IRtuModel _rtu;

        public BackplaneModel(IEntityRepositories entityRepositories, IModelRepositories repositories, ISubscriptionService subscriptionService, EntityToken token, ILogger logger)
            : base(repositories.Backplanes, subscriptionService, token, logger)
        {
            _entityRepositories = entityRepositories;
            _repositories = repositories;
            _logger = logger.GetChild("Backplanes");
        }

        protected override IEntity Entity => _entity;

        public IRtuModel Rtu
        {
            get { return _rtu; }
            set
            {
                // Null and the current RTU are ignored, so a repeated assignment neither marks the
                // model dirty nor raises a change.
                if (value == null || ReferenceEquals(value, _rtu) || value.Equals(_rtu)) return;
                EntityState = EntityState.Dirty;
                ChangeSubscription(ref _rtu, value);
                // The entity gets the RTU entity matching the model, keeping both layers pointing
                // at the same RTU.
                _entity.Rtu = _entityRepositories.Rtus.GetByReference(value);
                RaisePropertyChanged("Rtu");
            }
        }

        public override void Initialise()
        {
            _entity = _entityRepositories.Backplanes.GetByToken(Token);
            OnChange(_entity);
        }

        public override void OnChange(object state)
        {
            // State is checked against both types; an object of neither type is ignored.
            var entity = state as BackplaneEntity;
            if (entity != null)
            {
                UpdateFrom(entity);
            }

            var model = state as IRtuModel;
            if (model != null)
            {
                UpdateFrom(model);
            }
        }

        public override void OnDeleted()
        {
            if (EntityState != EntityState.Deleted)
            {
                // Notifications of both repository sets are held while the model and its entity
                // are removed, then resumed in reverse order.
                _repositories.SuspendNotifications();
                _entityRepositories.SuspendNotifications();
                base.OnDeleted();
                _entityRepositories.Backplanes.Delete(_entity);
                _entityRepositories.ResumeNotifications();
                _repositories.ResumeNotifications();
            }
        }

        public void Delete()
        {
            if (EntityState != EntityState.Deleted)
            {
                _logger.Debug("Deleting backplane.");
                _repositories.Backplanes.Delete(this);
            }
        }

        private void UpdateFrom(IRtuModel rtu)
        {
            // A deleted owner RTU takes its backplane with it.
            if (rtu.EntityState == EntityState.Deleted)
            {
                Delete();
            }
        }

        public override string ToString()
        {
            // Yields text such as "Backplane <RTU text> (<base text>)", because argument 1 is
            // placed first in the format.
            return string.Format("Backplane {1} ({0})", base.ToString(), Rtu);
        }

        private void UpdateFrom(BackplaneEntity entity)
        {
            using (GetUpdateScope())
            {
                // A deleted entity deletes the model and skips copying its fields.
                if (entity.EntityState == EntityState.Deleted)
                {
                    Delete();
                    return;
                }
                PersistenceId = entity.PersistenceId;
                // Assigning through the Rtu setter marks the model Dirty and raises a change only
                // when the resolved RTU differs from the current one.
                Rtu = _repositories.Rtus.GetByReference(entity.Rtu);
            }
        }
    }
}
