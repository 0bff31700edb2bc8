/*
 * Wraps a PolicyRoleXml element as an editable role entity whose properties read and write
 * straight through to that element. GetImage copies the values into a serializable snapshot, and
 * RestoreFrom writes a snapshot back through the same property setters. OnDeleted removes the
 * underlying element.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RtuAdmin.App.Framework.LegacyInterop;
using System.Runtime.Serialization;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Entities
{
    using RtuAdmin.App.Framework.Security.Policy;

    public class RoleEntity : XmlEntityBase<RoleEntity, RoleEntity.SerializableImage>
    {
        /// <summary>
        /// Holds all role state; the properties below have no backing fields of their own.
        /// </summary>
        private readonly PolicyRoleXml _element;
        private readonly ILogger _logger;

        public RoleEntity(ISubscriptionService subscriptionService, EntityToken token, PolicyRoleXml xmlElement, ILogger logger)
            : base(subscriptionService, token)
        {
			this._element = xmlElement;
			this._logger = logger;
        }

        public int Id
        {
            get { return _element.Id; } set {
                // Also assigns the inherited PersistenceId, so restoring an image with a different
                // Id re-keys the entity and its element together.
                PersistenceId = value;
                _element.Id = value;
            }
        }

        public string Name
        {
            get { return _element.Name; } set { _element.Name = value; }
        }

        public string Description
        {
            get { return _element.Description; } set { _element.Description = value; }
        }

        public DateTime WhenEditedUtc
        {
            get { return _element.LastEditedUtc; } set { _element.LastEditedUtc = value; }
        }

        /// <summary>
        /// Named Permissions here but backed by the element's Privileges member, and carried as
        /// Privileges in the image.
        /// </summary>
        public int[] Permissions
        {
            get { return _element.Privileges; } set { _element.Privileges = value; }
        }

        public bool Deleted
        {
            get { return _element.Deleted; } set { _element.Deleted = value; }
        }

        public bool Permanent
        {
            get { return _element.Permanent; } set { _element.Permanent = value; }
        }

        public string[] Users
        {
            get { return _element.Users; } set { _element.Users = value; }
        }

        public override string ToString()
        {
            // Appends the role name to the base entity's string form.
            return string.Format("{0}: Role {1}", base.ToString(), Name);
        }

        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        [Serializable]
        public class SerializableImage : SerializableImageBase
        {
            /// <summary>
            /// Scalar values are captured when the image is built; the Privileges and Users
            /// properties hold the same array references the entity's getters returned.
            /// </summary>
            public SerializableImage(RoleEntity entity)
                : base(entity)
            {
                Id = entity.Id;
                Name = entity.Name;
                Description = entity.Description;
                WhenEdited = entity.WhenEditedUtc;
                Privileges = entity.Permissions;
                Deleted = entity.Deleted;
                Users = entity.Users;
            }

            public string Name { get; set; }

            public string Description { get; set; }

            public DateTime WhenEdited { get; set; }

            public int[] Privileges { get; set; }

            public bool Deleted { get; set; }

            public int Id { get; set; }
            public string[] Users { get; set; }
        }

        public override SerializableImage GetImage()
        {
            return new SerializableImage(this);
        }

        public override void OnDeleted()
        {
            // Removes the wrapped element; no other entity state is changed here.
            _element.Delete();
        }

        public override void RestoreFrom(SerializableImage image, StreamingContext context)
        {
            // Goes through the property setters, so Id also updates PersistenceId and Permissions
            // is fed from the image's Privileges.
            Id = image.Id;
            Name = image.Name;
            Description = image.Description;
            WhenEditedUtc = image.WhenEdited;
            Permissions = image.Privileges;
            Deleted = image.Deleted;
            Users = image.Users;
        }
    }
}
