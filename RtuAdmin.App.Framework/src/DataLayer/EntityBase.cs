/*
 * Base for entities that carry an identity token, a database id and a state. They send change
 * notifications through a subscription and can be captured as serialisable images. The constructor
 * registers the entity with the subscription service. Notifications can then be held and resumed
 * directly or through an update scope, and Dispose closes the subscription. Derived types supply
 * deletion handling and the image round trip through GetImage and RestoreFrom, while the nested
 * image base copies the shared identity fields.
 */
using System;
using System.Runtime.Serialization;
using RtuAdmin.App.Framework.DataLayer.AccessDb;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.DataLayer
{
    public abstract class EntityBase<T, TImage> : IDisposable, IEntity, IChangeListener<object>, IRestorable<TImage> where T : IEntity, IRestorable<TImage> where TImage : EntityBase<T, TImage>.SerializableImageBase
    {
        [NonSerialized] private readonly ISubscriptionService _subscriptionService;

        protected EntityBase(ISubscriptionService subscriptionService, EntityToken token)
        {
            Token = token;
            _subscriptionService = subscriptionService;
            // The double cast requires the concrete class to be the T it declares; otherwise it
            // throws InvalidCastException.
            Subscription = _subscriptionService.GetSubscription<T>((T) (IEntity) this);
        }

        protected EntityBase(SerializationInfo info, StreamingContext context)
        {
            // A deserialised entity gets a new token, and no subscription is obtained here, so
            // Subscription stays null.
            Token = new EntityToken();
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        protected ISubscription Subscription { get; set; }

        public void Dispose()
        {
            Subscription.Close();
        }

        public EntityToken Token { get; private set; }

        public int PersistenceId { get; set; }

        public EntityState EntityState { get; set; }

        public IDisposable GetUpdateScope()
        {
            return new HoldSubscriptionScope(this);
        }

        public void HoldNotifications()
        {
            Subscription.HoldNotifications();
        }

        public virtual void Initialise()
        {
        }

        public void ResumeNotifications()
        {
            Subscription.ResumeNotifications();
        }

        protected void NotifyChanged()
        {
            // An entity in the Clean state raises no change notification.
            if (EntityState != EntityState.Clean)
            {
                Subscription.NotifyChanged();
            }
        }

        public bool IsSelfOrOwned(IEntity entity)
        {
            // Uses Equals, which is reference equality unless a derived class overrides it.
            return Equals(entity);
        }

        public bool IsDirty
        {
            get { return EntityState != EntityState.Clean; }
            // Only clearing is allowed. Setting true throws, and setting false marks the entity
            // Clean whatever its state was, including Placeholder or Deleted.
            set
            {
                if (value)
                    throw new InvalidOperationException();
                EntityState = EntityState.Clean;
            }
        }

        /// <summary>
        /// The base class ignores changes pushed through this interface.
        /// </summary>
        void IChangeListener<object>.OnChange(object state)
        {
        }

        public override string ToString()
        {
            return string.Format("Entity {0}, ID {1}", Token, PersistenceId);
        }

        public abstract void OnDeleted();
        public abstract TImage GetImage();
        public abstract void RestoreFrom(TImage image, StreamingContext context);

        [Serializable]
        public abstract class SerializableImageBase
        {
            /// <summary>
            /// Copies the identity fields from the live entity at the moment the image is taken.
            /// </summary>
            protected SerializableImageBase(T entity)
            {
                Token = entity.Token;
                PersistenceId = entity.PersistenceId;
                EntityState = entity.EntityState;
            }

            /// <summary>
            /// A deserialised image starts with the null token, id 0 and the Placeholder state.
            /// </summary>
            protected SerializableImageBase(SerializationInfo info, StreamingContext context)
            {
                Token = EntityToken.Null;
                PersistenceId = 0;
                EntityState = EntityState.Placeholder;
            }

            public EntityToken Token { get; set; }
            public int PersistenceId { get; set; }
            public EntityState EntityState { get; set; }

            /// <summary>
            /// Maps a missing related entity to EntityToken.Null, so images can refer to other
            /// entities by token.
            /// </summary>
            protected EntityToken GetToken(IEntity entity)
            {
                return entity != null ? entity.Token : EntityToken.Null;
            }

            public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
            {
            }
        }
    }
}
