/*
 * Holds one server's settings (address, port, reply timeout and name) and its per-RTU entries, and
 * converts them to and from a versioned serializable image. Saving goes through GetImage, which
 * copies the settings and an image of every RTU entry. Loading builds the image from
 * SerializationInfo, and RestoreFrom copies it back, rebuilding each entry by looking its stored
 * RTU id up in the RTU repository. AddRtu and RemoveRtu change the entries and mark the entity
 * Dirty. Load then applies each RTU's ConnectViaFta flag from user configuration, so the entries
 * must already exist when it runs.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.Subscriptions;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataLayer.BinaryDb.Entities
{
    public sealed class SeFtaServerEntity : EntityBase<SeFtaServerEntity, SeFtaServerEntity.SerializableImage>
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Source of RTU entities; RestoreFrom looks each stored RTU id up here.
        /// </summary>
        private readonly IRepository<RtuEntity> _rtuRepository;

        /// <summary>
        /// Rejects an empty id with RtuAdminException before anything is stored, then applies fixed
        /// defaults that RestoreFrom overwrites when an image is loaded.
        /// </summary>
        public SeFtaServerEntity(Guid id, ISubscriptionService subscriptionService, IRepository<RtuEntity> rtuRepository, EntityToken token, ILogger logger)
            : base(subscriptionService, token)
        {
            if (id.Equals(Guid.Empty))
            {
                throw new RtuAdminException();
            }

            _rtuRepository = rtuRepository;
            _logger = logger;
            Id = id;
            IpAddress = "127.0.0.1";
            PortNumber = 45454;
            WaitForReplyTime = TimeSpan.FromSeconds(30);
            Name = "FTA server";
        }

        public Guid Id { get; private set; }

        public string IpAddress { get; set; }

        public int PortNumber { get; set; }

        public string Name { get; set; }

        public TimeSpan WaitForReplyTime { get; set; }

        /// <summary>
        /// Returns a new array of the current entries on each call, so adding to or removing from
        /// the array does not change the stored entries; the entry objects themselves are shared.
        /// </summary>
        public SeFtaRtuConfigEntity[] RtuConfigurations
        {
            get { return _rtus.Values.ToArray(); }
        }

        /// <summary>
        /// Per-RTU entries keyed by the RTU's EntityToken, so a token can have at most one entry;
        /// AddRtu, RemoveRtu and RestoreFrom are the only writers.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<EntityToken, SeFtaRtuConfigEntity> _rtus = new System.Collections.Generic.Dictionary<EntityToken, SeFtaRtuConfigEntity>();

        /// <summary>
        /// Pairs an RTU with its name on the server and whether to connect through the server; only
        /// the RTU id and the name go into the image, while ConnectViaFta is set from user
        /// configuration by Load.
        /// </summary>
        public class SeFtaRtuConfigEntity
        {
            public SeFtaRtuConfigEntity(IRtuEntity rtu, string ftaRtuName)
            {
                Rtu = rtu;
                // A null name is stored as empty.
                FTARtuName = ftaRtuName ?? "";
            }

            public IRtuEntity Rtu { get; private set; }

            public string FTARtuName { get; set; }

            public bool ConnectViaFta { get; set; }

            public SerializableImage GetImage()
            {
                return new SerializableImage(this);
            }

            [Serializable]
            public class SerializableImage : ISerializable
            {
                /// <summary>
                /// Written as the "v" value and required on read; any other stored version makes
                /// the deserializing constructor throw RtuAdminException.
                /// </summary>
                private const int CurrentVersion = 0;

                public SerializableImage(SeFtaRtuConfigEntity entity)
                {
                    // A null entity, or an RTU with an empty id, is rejected; the null check comes
                    // first, so Rtu is never read from a null entity.
                    if (entity == null || entity.Rtu.Id == Guid.Empty)
                    {
                        throw new RtuAdminException();
                    }
                    RtuId = entity.Rtu.Id;
                    FTARtuName = entity.FTARtuName;
                }

                protected SerializableImage(SerializationInfo info, StreamingContext context)
                {
                    var version = (uint)info.GetValue("v", typeof(uint));
                    if (version != CurrentVersion)
                    {
                        throw new RtuAdminException();
                    }

                    FTARtuName = (string)info.GetValue("frn", typeof(string));
                    RtuId = (Guid)info.GetValue("rid", typeof(Guid));
                }

                public Guid RtuId { get; private set; }

                public string FTARtuName { get; private set; }

                public void GetObjectData(SerializationInfo info, StreamingContext context)
                {
                    // These keys must match the ones the protected constructor reads.
                    info.AddValue("v", CurrentVersion, typeof(uint));
                    info.AddValue("frn", FTARtuName, typeof(string));
                    info.AddValue("rid", RtuId, typeof(Guid));
                }
            }
        }

        public override SerializableImage GetImage()
        {
            return new SerializableImage(this);
        }

        public override void OnDeleted()
        {
            // no code required
        }

        /// <summary>
        /// Rejects an empty image id, copies the scalar settings, then rebuilds all entries from
        /// scratch.
        /// </summary>
        public override void RestoreFrom(SerializableImage image, StreamingContext context)
        {
            var id = image.Id;
            if (id.Equals(Guid.Empty))
            {
                throw new RtuAdminException();
            }
            Id = id;
            Name = image.Name ?? Name;
            IpAddress = image.IpAddress;
            PortNumber = image.PortNumber;
            WaitForReplyTime = image.WaitForReplyTime;

            // Populate collections
            var rtus = _rtuRepository.GetAll().ToDictionary(k => k.Id, v => v);

            // Clearing first drops entries that existed before the restore but are absent from the
            // image.
            _rtus.Clear();

            foreach (var c in image.RtuConfigurations)
            {
                // Each stored RtuId must exist in the repository, otherwise the dictionary indexer
                // throws; two stored entries for the same RTU make Add throw on the duplicate
                // token.
                _rtus.Add(rtus[c.RtuId].Token, new SeFtaRtuConfigEntity(rtus[c.RtuId], c.FTARtuName));
            }
        }

        public SeFtaRtuConfigEntity AddRtu(IRtuEntity rtuEntity)
        {
            var rtuConfigEntity = new SeFtaRtuConfigEntity(rtuEntity, string.Empty);
            // Add throws if the RTU's token already has an entry; only on success is the entity
            // marked Dirty.
            _rtus.Add(rtuEntity.Token, rtuConfigEntity);
            EntityState = EntityState.Dirty;
            return rtuConfigEntity;
        }

        public void RemoveRtu(EntityToken id)
        {
            // Finds the matching stored key by Equals and removes that key; when no entry matches,
            // the method returns with the entries and state unchanged.
            var key = _rtus.Keys.SingleOrDefault(x => x.Equals(id));

            if (key == null)
            {
                return;
            }

            _rtus.Remove(key);
            EntityState = EntityState.Dirty;
        }

        public void Load(RtuAdmin.App.Framework.Config.SeFtaServerConfigElement serverConfig)
        {
            _logger.Debug("Loading user configuration.");
            foreach (RtuAdmin.App.Framework.Config.SeFtaServerRtuConfigElement rtuUserConfig in serverConfig.Rtus)
            {
                // Single needs exactly one entry for each RTU listed in the configuration; an RTU
                // in the configuration that has no entry makes it throw.
                var rtuConfigEntity = RtuConfigurations.Single(x => x.Rtu.Id.Equals(rtuUserConfig.ID));
                rtuConfigEntity.ConnectViaFta = rtuUserConfig.Use;
            }
        }

        [Serializable]
        public class SerializableImage : SerializableImageBase, ISerializable
        {
            private const int CurrentVersion = 0;

            /// <summary>
            /// Snapshots the entity's settings and an image of each RTU entry; an empty id throws
            /// RtuAdminException.
            /// </summary>
            public SerializableImage(SeFtaServerEntity entity)
                : base(entity)
            {
                if (entity.Id.Equals(Guid.Empty))
                {
                    throw new RtuAdminException();
                }
                Id = entity.Id;
                IpAddress = entity.IpAddress;
                PortNumber = entity.PortNumber;
                WaitForReplyTime = entity.WaitForReplyTime;
                Name = entity.Name;
                RtuConfigurations = entity.RtuConfigurations.Select(x => x.GetImage()).ToArray();
            }

            /// <summary>
            /// Name is not read here and GetObjectData does not write it, so a restored server keeps
            /// the Name it had.
            /// </summary>
            protected SerializableImage(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
                // The version check runs after the base constructor has read its own values.
                var version = (uint)info.GetValue("v", typeof(uint));
                if (version != CurrentVersion)
                {
                    throw new RtuAdminException();
                }

                // Id is stored as text and parsed back, matching the string that GetObjectData
                // writes.
                Id = Guid.Parse(info.GetString("id"));
                IpAddress = info.GetString("ipa");
                PortNumber = (int)info.GetValue("tcpn", typeof(int));
                WaitForReplyTime = (TimeSpan)info.GetValue("wfr", typeof(TimeSpan));
                RtuConfigurations = (SeFtaRtuConfigEntity.SerializableImage[])info.GetValue("rc", typeof(SeFtaRtuConfigEntity.SerializableImage[]));
            }

            public string Name { get; private set; }

            public string IpAddress { get; private set; }

            public int PortNumber { get; private set; }

            public TimeSpan WaitForReplyTime { get; private set; }

            public SeFtaRtuConfigEntity.SerializableImage[] RtuConfigurations { get; private set; }

            public Guid Id { get; private set; }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // Base values are written first, then this type's version and fields under the
                // keys the protected constructor reads.
                base.GetObjectData(info, context);
                info.AddValue("v", CurrentVersion, typeof(uint));
                info.AddValue("id", Id.ToString(), typeof(string));
                info.AddValue("ipa", IpAddress, typeof(System.Net.IPAddress));
                info.AddValue("tcpn", PortNumber, typeof(int));
                info.AddValue("wfr", WaitForReplyTime, typeof(TimeSpan));
                info.AddValue("rc", RtuConfigurations, typeof(SeFtaRtuConfigEntity.SerializableImage[]));
            }
        }
    }
}
