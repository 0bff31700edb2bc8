/*
 * Rows are read into the properties by UpdateFrom and written back by SaveTo, both called through
 * the base class's load, reload and save paths. The RTU is looked up through the shared
 * repositories, by persistence id when loading a row and by token when restoring a serialized
 * image. Deletion is handed to the protocols repository, and protocols carry no parameters.
 */
namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
    using System;
    using System.Data;
    using System.Runtime.Serialization;
    using Exceptions;
    using LegacyInterop;
    using ModelLayer;
    using global::Zalnemex.Utilities.Logging;
    using Repositories;
    using Subscriptions;

    /// <summary>
    /// Maps a protocol row to its RTU, protocol type and processor id.
    /// </summary>
    public class ProtocolEntity : DatabaseEntityBase<ProtocolEntity, ProtocolEntity.SerializableImage>
    {
        private readonly IEntityRepositories _repositories;
        /// <summary>
        /// Backing field for Type, written only through the setter so that its None check always
        /// applies.
        /// </summary>
        private RtuProtocolType _type;

        public ProtocolEntity(ISubscriptionService subscriptionService, IEntityRepositories repositories,
                              EntityToken token,ILogger logger)
            : base(subscriptionService, token,logger)
        {
            _repositories = repositories;
        }

        public RtuEntity Rtu { get; set; }

        public RtuProtocolType Type
        {
            get { return _type; }
            set
            {
                // None is rejected, so a row holding None, or DBNull read as the enum default,
                // makes loading throw.
                if (value == RtuProtocolType.None)
                {
                    throw new RtuAdminException();
                }
                _type = value;
            }
        }

        public int ProcessorId { get; set; }

        protected override string PrimaryKeyColumnName
        {
            get { return "ProtocolID"; }
        }

        public override string ToString()
        {
            return string.Format("{0}: Protocol {1} ({2}, processor {3})", base.ToString(), Type, Rtu, ProcessorId);
        }

        /// <summary>
        /// A protocol has no new parameters, so GetParam or SetParam with a name it does not
        /// already hold ends here and throws NotSupportedException.
        /// </summary>
        protected override EntityParameter<ProtocolEntity> GetNewParameter(string name, object value)
        {
            throw new NotSupportedException();
        }

        public override SerializableImage GetImage()
        {
            return new SerializableImage(this);
        }

        public override void Delete()
        {
            _repositories.Protocols.Delete(this);
        }

        /// <summary>
        /// Rtu is assigned before Type, so an image holding None throws from the Type setter after
        /// Rtu has already been replaced.
        /// </summary>
        public override void RestoreFrom(SerializableImage image, StreamingContext context)
        {
            Rtu = _repositories.Rtus.GetByToken(image.RtuToken);
            Type = image.ProtocolType;
            ProcessorId = image.ProcessorId;
        }

        protected override void UpdateFrom(DataRow row)
        {
            // LoadFrom reaches this method without setting PersistenceId itself, so the id is read
            // here from the same "ProtocolID" column as the primary key.
            PersistenceId = (int) row["ProtocolID"];
            var rtuId = Get<int>(row, "RTUID");
            // An RTU id of 0, which is also what DBNull reads as, leaves the current Rtu
            // unchanged.
            if (rtuId != 0)
            {
                Rtu = _repositories.Rtus.GetByPersistenceId(rtuId);
            }
            // The stored value is cast straight to the enum, so an unknown nonzero number loads
            // without error, while zero or DBNull reaches the None check.
            Type = Get<RtuProtocolType>(row, "ProtocolType");
            ProcessorId = Get<int>(row, "ProcessorId");
        }

        protected override void SaveTo(DataRow row)
        {
            // Throws when Rtu is null, so a protocol must have an RTU before it is saved.
            row["RtuId"] = Rtu.PersistenceId;
            row["ProtocolType"] = Type;
            row["ProcessorId"] = ProcessorId;
        }

        [Serializable]
        public class SerializableImage : SerializableImageBase
        {
            public SerializableImage(ProtocolEntity entity)
                : base(entity)
            {
                RtuToken = GetToken(entity.Rtu);
                ProtocolType = entity.Type;
                ProcessorId = entity.ProcessorId;
            }

            public EntityToken RtuToken { get; private set; }

            public RtuProtocolType ProtocolType { get; private set; }

            public int ProcessorId { get; private set; }
        }
    }
}
