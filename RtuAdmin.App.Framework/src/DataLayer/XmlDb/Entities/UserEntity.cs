/*
 * Wraps a PolicyUserXml element as an editable user entity whose properties read and write the
 * element directly. Every setter except WhenEditedUtc writes the element and marks the entity
 * Dirty only when the value actually differs. Value changes anywhere inside the element, whether
 * from these setters or from elsewhere, notify the subscription. GetImage and RestoreFrom move the
 * values through a serializable snapshot. OnDeleted removes the element once and closes the
 * subscription.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Linq;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.Security.Policy;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Entities
{
    /// <summary>
    /// Entity for editing users
    /// </summary>
    public class UserEntity : XmlEntityBase<UserEntity, UserEntity.SerializableImage>
    {
        private readonly PolicyUserXml _element;

        public UserEntity(ISubscriptionService subscriptionService, EntityToken token, PolicyUserXml xmlElement) : base(subscriptionService, token)
        {
            _element = xmlElement;
            // XElement raises Changed for changes to the element itself and to anything beneath
            // it.
            _element.Element.Changed += OnElementChanged;
        }
        public DateTime WhenEditedUtc
        {
            get { return _element.LastEditedUtc; }
            set
            {
                // This setter writes unconditionally and leaves EntityState untouched.
                _element.LastEditedUtc = value;
            }
        }

        public string UserName
        {
            get { return _element.UserName; }
            set
            {
                // InvariantCulture comparison is case-sensitive, so a change of letter case alone
                // counts as an edit and marks the entity Dirty.
                if (!value.Equals(UserName, StringComparison.InvariantCulture))
                {
                    _element.UserName = value;
                    EntityState = EntityState.Dirty;
                }
            }
        }

        /// <summary>
        /// A description of the user.
        /// </summary>
        public string Description
        {
            get { return _element.Description; }
            set
            {
                if (!value.Equals(Description, StringComparison.InvariantCulture))
                {
                    _element.Description = value;
                    EntityState = EntityState.Dirty;
                }
            }
        }

        public string PasswordHash
        {
            get { return _element.PasswordHash; }
            set
            {
                if (!value.Equals(PasswordHash, StringComparison.InvariantCulture))
                {
                    _element.PasswordHash = value;
                    EntityState = EntityState.Dirty;
                }
            }
        }

        public string Email
        {
            get { return _element.Email; }
            set
            {
                if (!value.Equals(Email, StringComparison.InvariantCulture))
                {
                    _element.Email = value;
                    EntityState = EntityState.Dirty;
                }
            }
        }
        public bool Active
        {
            get { return _element.Active; }
            set
            {
                // Boolean setters follow the same rule: writing the current value does nothing.
                if (Active != value)
                {
                    _element.Active = value;
                    EntityState = EntityState.Dirty;
                }
            }
        }
        public bool Deleted
        {
            get { return _element.Deleted; }
            set
            {
                if (Deleted != value)
                {
                    _element.Deleted = value;
                    EntityState = EntityState.Dirty;
                }
            }
        }

        public bool ChangePassword
        {
            get { return _element.ChangePassword; }
            set
            {
                if (ChangePassword != value)
                {
                    _element.ChangePassword = value;
                    EntityState = EntityState.Dirty;
                }
            }
        }

        private void OnElementChanged(object sender, XObjectChangeEventArgs e)
        {
            // Only value changes are forwarded; adding, removing or renaming nodes under the
            // element does not call NotifyChanged.
            if (e.ObjectChange == XObjectChange.Value)
            {
                Subscription.NotifyChanged();
            }
        }

        #region Nested Type: SerializableImage

        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        [Serializable]
        public class SerializableImage : SerializableImageBase
        {
            /// <summary>
            /// Copies every user property at construction, including the password hash, so the
            /// image carries it wherever it is serialized.
            /// </summary>
            public SerializableImage(UserEntity entity)
                : base(entity)
            {
                WhenEdited = entity.WhenEditedUtc;
                UserName = entity.UserName;
                PasswordHash = entity.PasswordHash;
                Email = entity.Email;
                Description = entity.Description;
                Active = entity.Active;
                Deleted = entity.Deleted;
                ChangePassword = entity.ChangePassword;
            }

            public DateTime WhenEdited { get; set; }

            public string UserName { get; set; }

            public string PasswordHash { get; set; }

            public string Email { get; set; }
            public string Description { get; set; }
            public bool Active { get; set; }
            public bool Deleted { get; set; }

            public bool ChangePassword { get; set; }
        }

        #endregion


        public override SerializableImage GetImage()
        {
            return new SerializableImage(this);
        }

        public override void OnDeleted()
        {
            // The Deleted-state guard makes repeated calls do nothing, so the element is removed
            // and the subscription closed at most once.
            if (EntityState != EntityState.Deleted)
            {
                EntityState = EntityState.Deleted;

                _element.Delete();

                // NotifyChanged runs while the subscription is still open; Close comes last.
                Subscription.NotifyChanged();
                Subscription.Close();
            }
        }

        public override void RestoreFrom(SerializableImage image, StreamingContext context)
        {
            // Goes through the setters, so only fields that differ from the image mark the entity
            // Dirty. Restoring an image taken from this same unchanged entity leaves its state as
            // it was. WhenEditedUtc is written without affecting state.
            UserName = image.UserName;
            PasswordHash = image.PasswordHash;
            Active = image.Active;
            Deleted = image.Deleted;
            this.ChangePassword = image.ChangePassword;
            Email = image.Email;
            WhenEditedUtc = image.WhenEdited;
            Description = image.Description;
        }
    }
}
