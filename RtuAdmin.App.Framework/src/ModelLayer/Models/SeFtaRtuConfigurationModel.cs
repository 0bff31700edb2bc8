/*
 * Wraps one RTU's FTA settings entity as a bindable model whose name and connect flag are
 * validated by attributes and which marks itself dirty on edits. The constructor subscribes and
 * starts listening to the entity, and OnChange re-announces changes only when they concern that
 * same entity instance. The nested validation attributes reach the owning model through
 * ValidationContext.ObjectInstance. The uniqueness check compares against sibling configurations
 * held by the owning FTA model.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Entities;
using RtuAdmin.App.Framework.ErrorValidation;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    // Project SE FTA configuration model - helps keep runtime configurations as runtime
    // (service connections can be made before the project loads. Config updated on project load)
    public sealed class SeFtaRtuConfigurationModel : ObservableErrorNotifyingModelBase, ISeFtaRtuConfigurationModel, IChangeListener<object>
    {
        /// <summary>
        /// Passed as the upper bound with a lower bound of 0, so the spacing check itself allows an
        /// empty name.
        /// </summary>
        private const int MaximumNameLength = 32;
        /// <summary>
        /// Read only by UniqueRtuFtaNameValidationAttribute to see the sibling RTU configurations.
        /// </summary>
        private readonly ISeFtaModel _ftaModel;
        private readonly ISubscription _subscription;


        public SeFtaRtuConfigurationModel(IRtuModel rtu, ISeFtaModel ftaModel, SeFtaServerEntity.SeFtaRtuConfigEntity entity, ISubscriptionService subscriptionService, ILogger logger)
        {
            Rtu = rtu;
            _ftaModel = ftaModel;
            Entity = entity;
            // The subscription is obtained before StartListeningTo is called on it, and it is what
            // UpdateFrom later uses to notify.
            _subscription = subscriptionService.GetSubscription<ISeFtaRtuConfigurationModel>(this);
            _subscription.StartListeningTo(Entity);
        }


        public SeFtaServerEntity.SeFtaRtuConfigEntity Entity { get; private set; }


        public IRtuModel Rtu { get; private set; }


        /// <summary>
        /// The pattern uses * so an empty string matches; "Rtu01" passes, "Rtu 01" fails.
        /// </summary>
        [RegularExpression(@"^[a-zA-Z0-9]*$", ErrorMessage = "The RTU's FTA name may only use the characters a-z, A-Z and 0-9.")]
        [NoLeadingOrTrailingSpacesValidation(0, MaximumNameLength, "RTU's FTA name")]
        [UniqueRtuFtaNameValidation(ErrorMessage = "The name must be unique.")]
        [RtuFtaNameRequiredIfSetValidation]
        public string FTARtuName
        {
            get
            {
                // Null or whitespace-only names are shown as an empty string.
                if (!string.IsNullOrWhiteSpace(Entity.FTARtuName))
                {
                    return Entity.FTARtuName;
                }

                return string.Empty;
            }
            set
            {
                // The comparison is against the raw entity value, not the getter: with a null
                // entity name, setting "" still writes, raises and marks dirty.
                if (value == Entity.FTARtuName)
                {
                    return;
                }
                
                Entity.FTARtuName = value;
                RaisePropertyChanged("FTARtuName");
                // IsDirty is set on change and never cleared in this class.
                IsDirty = true;
            }
        }


        public bool IsDirty { get; private set; }


        public bool ConnectViaFta
        {
            get
            {
                return Entity.ConnectViaFta;
            }
            set
            {
                if (Equals(value, Entity.ConnectViaFta))
                {
                    return;
                }

                Entity.ConnectViaFta = value;
                RaisePropertyChanged("ConnectViaFta");
                // FTARtuName is raised again because its required-ness depends on ConnectViaFta.
                RaisePropertyChanged("FTARtuName");
                IsDirty = true;
            }
        }


        public void OnChange(object state)
        {
            var entity = state as SeFtaServerEntity.SeFtaRtuConfigEntity;
            if (entity != null)
            {
                UpdateFrom(entity);
            }
        }


        private void UpdateFrom(SeFtaServerEntity.SeFtaRtuConfigEntity entity)
        {
            // A notification for any other entity instance is ignored.
            if (ReferenceEquals(Entity, entity))
            {
                _subscription.NotifyChanged();
            }
        }


        /// <summary>
        /// Setters write straight into Entity, so there is nothing to commit or roll back in these
        /// edit hooks.
        /// </summary>
        public void BeginEdit()
        {
        }


        public void EndEdit()
        {
        }


        public void CancelEdit()
        {
        }


        public class RtuFtaNameRequiredIfSetValidation : ValidationAttribute
        {
            protected override ValidationResult IsValid(object value, ValidationContext validationContext)
            {
                var name = (string) value;
                var model = (SeFtaRtuConfigurationModel) validationContext.ObjectInstance;
                // A name is needed only while ConnectViaFta is on; an empty name is valid
                // otherwise.
                if (model.ConnectViaFta && string.IsNullOrWhiteSpace(name))
                {
                    return new ValidationResult("The RTU's FTA name must be set.", new[] {"FTARtuName"});
                }
                // The base context overload defers to IsValid(object), which returns true here, so
                // this yields success.
                return base.IsValid(value, validationContext);
            }


            /// <summary>
            /// A caller that only uses the value-only overload never sees a failure from this
            /// attribute.
            /// </summary>
            public override bool IsValid(object value)
            {
                return true;
            }
        }


        public class UniqueRtuFtaNameValidationAttribute : ValidationAttribute
        {
            protected override ValidationResult IsValid(object value, ValidationContext validationContext)
            {
                var name = (string) value;
                var model = (SeFtaRtuConfigurationModel) validationContext.ObjectInstance;
                // Blank names are skipped so several unnamed RTUs do not clash; any other match is
                // reported.
                if (model._ftaModel.FtaRtuConfigurations.Count(x => !ReferenceEquals(x, model) && !string.IsNullOrWhiteSpace(x.FTARtuName) && x.FTARtuName.Equals(name)) > 0)
                {
                    // Unlike the required check, this result names no member.
                    return new ValidationResult("The name must be unique.");
                }
                return base.IsValid(value, validationContext);
            }


            public override bool IsValid(object value)
            {
                return true;
            }
        }
    }
}
