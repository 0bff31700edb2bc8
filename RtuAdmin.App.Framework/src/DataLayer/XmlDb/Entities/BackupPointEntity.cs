/*
 * Presents a BackupPoint as an entity. Load and OnChange copy the point's id, time, description,
 * project, policy, user, application version and folder, mark the entity Clean and notify
 * subscribers. OnChange ignores any state that is not a BackupPoint. GetImage, RestoreFrom and the
 * image constructor all throw InvalidOperationException, so this entity cannot be saved to an
 * image or restored from one.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Entities
{
    public class BackupPointEntity : EntityBase<BackupPointEntity, BackupPointEntity.SerializableImage>, IEntity, IChangeListener<object>
    {
        public BackupPointEntity(ISubscriptionService subscriptionService, EntityToken token)
            : base(subscriptionService, token)
        {
            // Description starts empty rather than null until the first update.
            Description = string.Empty;
        }

        public string Id { get; private set; }

        public DateTime TimeUtc { get; private set; }

        public string Description { get; set; }

        public string ProjectName { get; private set; }

        public string PolicyId { get; private set; }

        public string UserName { get; private set; }

        public string ApplicationVersion { get; private set; }

        public DirectoryInfo BackupFolder { get; private set; }

        public override void OnDeleted()
        {
            // no code required
        }

        public void OnChange(object state)
        {
            var point = state as BackupPoint;
            if (point != null)
            {
                UpdateFrom(point);
            }
        }

        public void Load(BackupPoint point, DirectoryInfo backupFolder)
        {
            BackupFolder = backupFolder;
            UpdateFrom(point);
        }

        private void UpdateFrom(BackupPoint point)
        {
            Id = point.Id;
            TimeUtc = point.TimeUtc;
            Description = point.Description;
            ProjectName = point.ProjectName;
            PolicyId = point.PolicyId;
            UserName = point.UserName;
            ApplicationVersion = point.ApplicationVersion;
            BackupFolder = point.BackupFolder;

            // Subscribers are notified only after every field is copied and the state is Clean.
            EntityState = EntityState.Clean;
            Subscription.NotifyChanged();
        }

        /// <summary>
        /// This entity has no image form; calling this throws.
        /// </summary>
        public override SerializableImage GetImage()
        {
            throw new InvalidOperationException();
        }

        public override void RestoreFrom(SerializableImage image, StreamingContext context)
        {
            throw new InvalidOperationException();
        }

        [Serializable]
        public class SerializableImage : SerializableImageBase
        {
            public SerializableImage(BackupPointEntity entity) : base(entity)
            {
                throw new InvalidOperationException();
            }
        }
    }
}
