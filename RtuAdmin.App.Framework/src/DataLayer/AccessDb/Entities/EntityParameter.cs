/*
 * A name/value pair owned by another entity. Its rows keep the owner's PersistenceId in ID, the
 * pair in Name and Val, and the row's own key in ParamID. Loading from a row or restoring from a
 * serialised image looks up the owner in the parent repository and attaches this parameter to it.
 * Deletion goes through the parameter repository, and a parameter cannot carry parameters of its
 * own.
 */
namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
    using System;
    using System.Data;
    using System.Runtime.Serialization;
    using LegacyInterop;
    using global::Zalnemex.Utilities.Logging;
    using Repositories;
    using Subscriptions;

    public class EntityParameter<T> : DatabaseEntityBase<EntityParameter<T>, EntityParameter<T>.SerializableImage>
        where T : IDatabaseEntity<T>, IEntity
    {
        private readonly IEntityRepository<T> _parentRepository;
        private readonly IDatabaseEntityRepository<EntityParameter<T>> _repository;

        public EntityParameter(ISubscriptionService subscriptionService, EntityToken token,
                               IEntityRepository<T> parentRepository, IDatabaseEntityRepository<EntityParameter<T>> repository,ILogger logger)
            : base(subscriptionService, token,logger)
        {
            _parentRepository = parentRepository;
            _repository = repository;
        }

        public T Parent { get; set; }

        public string Name { get; set; }
        public string Value { get; set; }

        protected override string PrimaryKeyColumnName
        {
            get { return "ParamID"; }
        }

        public override string ToString()
        {
            return string.Format("Parameter {0}: {1} = {2} (for '{3}')",
                                 PersistenceId,
                                 Name,
                                 Value,
                                 Parent);
        }

        /// <summary>
        /// A parameter has no parameters, so GetParam or SetParam with a new name on a parameter
        /// throws here.
        /// </summary>
        protected override EntityParameter<EntityParameter<T>> GetNewParameter(string name, object value)
        {
            throw new NotSupportedException();
        }

        public override SerializableImage GetImage()
        {
            return new SerializableImage(this);
        }

        /// <summary>
        /// The image holds the owner's token rather than the owner, so the owner must already be
        /// resolvable in the parent repository.
        /// </summary>
        public override void RestoreFrom(SerializableImage image, StreamingContext context)
        {
            Parent = _parentRepository.GetByToken(image.PortToken);
            Name = image.Name;
            Value = image.Value;
            // Attach ignores this parameter if the owner already has one with the same name.
            Parent.Attach(this);
        }

        protected override void SaveTo(DataRow row)
        {
            // Rows already deleted or detached are left untouched, without an error.
            if (row.RowState == DataRowState.Deleted)
                return;
            if (row.RowState == DataRowState.Detached)
                return;
            row["ID"] = Parent.PersistenceId;
            row["Name"] = Name;
            row["Val"] = Value;
        }

        protected override void UpdateFrom(DataRow row)
        {
            // A row removed from its table deletes this entity once and returns before any column
            // is read.
            if ((row.RowState == DataRowState.Deleted) || (row.RowState == DataRowState.Detached))
            {
                if (EntityState != EntityState.Deleted)
                {
                    Delete();
                }
                return;
            }
            // A DBNull in ID reads as 0 and is looked up as persistence id 0.
            Parent = _parentRepository.GetByPersistenceId(Get<int>(row, "ID"));
            Name = Get<string>(row, "Name");
            Value = Get<string>(row, "Val");
            Parent.Attach(this);
        }

        public override void Delete()
        {
            if (EntityState != EntityState.Deleted)
            {
                _repository.Delete(this);
            }
        }

        /// <summary>
        /// The image is built from a live parameter, so Parent must be set before GetImage is
        /// called.
        /// </summary>
        [Serializable]
        public class SerializableImage : SerializableImageBase
        {
            public SerializableImage(EntityParameter<T> entity)
                : base(entity)
            {
                PortToken = entity.Parent.Token;
                Name = entity.Name;
                Value = entity.Value;
            }

            public EntityToken PortToken { get; private set; }

            public string Name { get; private set; }

            public string Value { get; private set; }
        }
    }
}
