/*
 * Wraps one FTA server's settings (name, IP address, port and reply wait time) for editing and
 * validation, and keeps one RTU configuration model for each RTU in the project. Initialise
 * subscribes to changes on the backing entity, registers this model as a listener on the RTU model
 * repository and runs a first synchronisation. After that, every change to the RTU repository
 * re-runs the synchronisation. Each addition or removal is applied both to the configuration
 * collection and to the server entity. OnDeleted undoes both registrations while repository
 * notifications are suspended.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Entities;
using RtuAdmin.App.Framework.ErrorValidation;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public sealed class SeFtaServerModel : ModelBase<ISeFtaModel, SeFtaServerModel>, ISeFtaModel, IChangeListener<IRepository<IRtuModel>>
    {
        private readonly IEntityRepositories _entityRepositories;
        /// <summary>
        /// The mutable list behind FtaRtuConfigurations; only OnRtuAdded and OnRtuRemoved change
        /// it, so it stays in step with the RTUs held by the server entity.
        /// </summary>
        private readonly ObservableCollection<SeFtaRtuConfigurationModel> _ftaRtuConfigurations = new ObservableCollection<SeFtaRtuConfigurationModel>();
        private readonly IModelRepositories _repositories;
        private readonly ISubscriptionService _subscriptionService;
        private readonly IRepository<ISeFtaModel> _repository;
        /// <summary>
        /// Upper bound for the Name length check, which allows 1 to 32 characters.
        /// </summary>
        private const int MaximumNameLength = 32;
        private readonly SeFtaServerEntity _entity;


        public SeFtaServerModel(IEntityRepositories entityRepositories, IModelRepositories repositories, ISubscriptionService subscriptionService, EntityToken token, ILogger logger)
            : base(repositories.SeFTAs, subscriptionService, token, logger)
        {
            _entityRepositories = entityRepositories;
            _repositories = repositories;
            _subscriptionService = subscriptionService;
            _repository = repositories.SeFTAs;

            _entity = null;

            // The read-only wrapper lets callers observe collection changes but not add or remove
            // configurations themselves.
            FtaRtuConfigurations = new ReadOnlyObservableCollection<SeFtaRtuConfigurationModel>(_ftaRtuConfigurations);
        }


        public ReadOnlyObservableCollection<SeFtaRtuConfigurationModel> FtaRtuConfigurations { get; private set; }


        protected override IEntity Entity
        {
            get
            {
                return _entity;
            }
        }


        [UniqueNameValidation(ErrorMessage = "The RTU's FTA name must be unique")]
        [Required(ErrorMessage = "An FTA name for the RTU is needed")]
        [NoLeadingOrTrailingSpacesValidation(1, MaximumNameLength, "")]
        public string Name
        {
            get
            {
                return _entity.Name;
            }
            set
            {
                // Of the four settings, only a Name change calls OnIsDirty; the other setters only
                // raise PropertyChanged.
                if (value == _entity.Name)
                {
                    return;
                }
                _entity.Name = value;
                RaisePropertyChanged(@"Name");
                OnIsDirty();
            }
        }


        [Required(ErrorMessage = "You must enter an IP address")]
        [IPAddressValidation("Unable to use this IP address\r\nTry something like '10.231.7.8'")]
        public string IpAddress
        {
            get
            {
                return _entity.IpAddress;
            }
            set
            {
                if (Equals(value, _entity.IpAddress))
                {
                    return;
                }
                _entity.IpAddress = value;
                RaisePropertyChanged(@"IpAddress");
            }
        }


        /// <summary>
        /// Covers the full TCP/UDP port range except 0, which is rejected.
        /// </summary>
        [Range(1, 65535, ErrorMessage = "The port number range is be from 1 to 65535")]
        public int PortNumber
        {
            get
            {
                return _entity.PortNumber;
            }
            set
            {
                if (Equals(value, _entity.PortNumber))
                {
                    return;
                }
                _entity.PortNumber = value;
                RaisePropertyChanged(@"PortNumber");
            }
        }


        /// <summary>
        /// The bounds are parsed as TimeSpan strings, so "0" is zero and "1:00:00" is one hour.
        /// </summary>
        [Range(typeof(TimeSpan), "0", "1:00:00", ErrorMessage = "The wait for reply time range is from 0 seconds to 1 hour")]
        public TimeSpan WaitForReplyTime
        {
            get
            {
                return _entity.WaitForReplyTime;
            }
            set
            {
                if (Equals(value, _entity.WaitForReplyTime))
                {
                    return;
                }
                _entity.WaitForReplyTime = value;
                RaisePropertyChanged(@"WaitForReplyTime");
            }
        }


        public bool ConnectViaFta(IRtu rtu)
        {
            // Returns false when the RTU has no configuration here; SingleOrDefault throws if two
            // configurations match the same RTU.
            var configModel = FtaRtuConfigurations.SingleOrDefault(x => rtu.Model.Equals(x.Rtu));
            if (configModel == null)
            {
                return false;
            }
            return configModel.ConnectViaFta;
        }


        public override void OnChange(Object state)
        {
            // States that are not a server entity are ignored.
            var entity = state as SeFtaServerEntity;
            if (entity != null)
            {
                UpdateFrom(entity);
            }
        }


        private void UpdateFrom(SeFtaServerEntity entity)
        {
            // Only a notification for this model's own entity instance marks it dirty; the update
            // scope groups the resulting notifications.
            if (ReferenceEquals(_entity, entity))
            {
                using (GetUpdateScope())
                {
                    OnIsDirty();
                }
            }
        }


        public override void Initialise()
        {
            // Order matters: the entity subscription and refresh come before listening to RTUs,
            // and the first synchronisation creates the initial configurations.
            Subscription.StartListeningTo(_entity);

            UpdateFrom(_entity);

            _repositories.Rtus.AddListener(this);
            SynchroniseWithProjectRtus();
        }


        private void SynchroniseWithProjectRtus()
        {
            using (GetUpdateScope())
            {
                var hasChanged = false;

                // Adds a configuration for each non-deleted RTU that no configuration refers to
                // yet, matched by reference.
                foreach (var rtuModel in _repositories.Rtus.GetAll().Where(x => x.EntityState != EntityState.Deleted))
                {
                    if (!_ftaRtuConfigurations.Any(x => ReferenceEquals(x.Rtu, rtuModel)))
                    {
                        OnRtuAdded(rtuModel);
                        hasChanged = true;
                    }
                }

                // Iterates over a snapshot because OnRtuRemoved removes from the collection, and
                // changing it during a foreach would throw.
                foreach (var configurationModel in _ftaRtuConfigurations.ToArray())
                {
                    // Drops a configuration only when its RTU instance no longer appears anywhere
                    // in the repository.
                    if (!_repositories.Rtus.GetAll().Any(x => ReferenceEquals(x, configurationModel.Rtu)))
                    {
                        OnRtuRemoved(configurationModel);
                        hasChanged = true;
                    }
                }

                // Subscribers get a single change notification after both passes, and only when
                // something was added or removed.
                if (hasChanged)
                {
                    NotifyChanged();
                }
            }
        }


        private void OnRtuRemoved(SeFtaRtuConfigurationModel configModel)
        {
            _ftaRtuConfigurations.Remove(configModel);
            // The entity removes the RTU by token, so entity and model lose the same RTU.
            _entity.RemoveRtu(configModel.Rtu.Token);
        }


        private void OnRtuAdded(IRtuModel rtuModel)
        {
            // The RTU entity is found by the model's token; the server entity creates the
            // configuration entity, and the new model pairs it with the RTU model and this server.
            var rtuEntity = _entityRepositories.Rtus.GetByToken(rtuModel.Token);
            var configEntity = _entity.AddRtu(rtuEntity);
            _ftaRtuConfigurations.Add(new SeFtaRtuConfigurationModel(rtuModel, this, configEntity, _subscriptionService, Logger));
        }


        public override void OnDeleted()
        {
            // Guards against running the teardown twice; notifications are held until
            // base.OnDeleted has finished.
            if (EntityState != EntityState.Deleted)
            {
                _repositories.SuspendNotifications();

                Subscription.StopListeningTo(_entity);
                _repositories.Rtus.RemoveListener(this);
                base.OnDeleted();

                _repositories.ResumeNotifications();
            }
        }


        public void BeginEdit()
        {
        }


        public void EndEdit()
        {
        }


        public void CancelEdit()
        {
            // A server that was never saved is removed from the repository; for other states
            // nothing is undone.
            if (EntityState == EntityState.New)
            {
                _repository.Delete(this);
            }
        }


        /// <summary>
        /// Called by the RTU repository after Initialise registers this model as a listener.
        /// </summary>
        public void OnChange(IRepository<IRtuModel> state)
        {
            SynchroniseWithProjectRtus();
        }


        public class UniqueNameValidationAttribute : ValidationAttribute
        {
            protected override ValidationResult IsValid(Object value, ValidationContext validationContext)
            {
                var name = (string) value;
                // Assumes the attribute is applied to a SeFtaServerModel property; any other
                // instance makes the cast throw.
                var model = (SeFtaServerModel) validationContext.ObjectInstance;
                // Reports an error when any other server has this name.
                if (model._repository.GetAll().Count(x => !ReferenceEquals(x, model) && x.Name.Equals(name)) > 0)
                {
                    return new ValidationResult("The id must be unique.");
                }
                // With no clash, the base implementation calls IsValid(object) below, which
                // accepts the value.
                return base.IsValid(value, validationContext);
            }


            /// <summary>
            /// Always passes, so the uniqueness check only runs through the overload that receives
            /// a ValidationContext; the comparison there is ordinal, so "Fta1" and "fta1" both
            /// count as unique.
            /// </summary>
            public override bool IsValid(object value)
            {
                return true;
            }
        }
    }
}
