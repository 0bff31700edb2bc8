/*
 * Holds the server entities and moves them between the project file and the user configuration.
 * Write stores an array of images under the "SeFTAs" key; Read loads that key, inserts an entity
 * for each image id, restores it, and sends one notification if anything was read. Save writes
 * each server's per-RTU ConnectViaFta flags into the "SeFTA" section, and Load copies them back.
 * Load depends on Read having run first: it does nothing when the repository is empty and skips
 * configured servers that no longer exist.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using RtuAdmin.App.Framework.Config;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Entities;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Repositories;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Files;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.Framework.DataLayer.BinaryDb.Repositories
{
    public class SeFtaEntityRepository : RestorableEntityRepositoryBase<SeFtaServerEntity, SeFtaServerEntity.SerializableImage>,
        ISeFtaEntityRepository
    {
        public SeFtaEntityRepository(IChangedBroadcaster<IRepository<SeFtaServerEntity>> broadcaster, IEntityFactory<SeFtaServerEntity> entityFactory,
            ILogger logger)
            : base(broadcaster, entityFactory, logger)
        {
        }

        public void Write(CompositeProjectFileWriter writer)
        {
            var images = GetAll().Select(x => x.GetImage()).ToArray();
            writer.Add(images, "SeFTAs");
        }

        public void Load(IUserConfiguration userConfiguration)
        {
            // With no entities there is nothing to apply, so the section is not read at all.
            if (!Any()) return;
            var section = userConfiguration.GetSection<SeFtaConfigurationSection>("SeFTA");
            foreach (SeFtaServerConfigElement serverConfig in section.Servers)
            {
                if (serverConfig.ID.Equals(Guid.Empty))
                {
                    throw new RtuAdminException();
                }
                var server = SingleOrDefault(x => serverConfig.ID.Equals(x.Id));

                if (server == null)
                {
                    // this entity was deleted during user session
                    continue;
                }

                server.Load(serverConfig);
            }
        }

        public void Save(IUserConfiguration userConfiguration)
        {
            var section = userConfiguration.GetSection<SeFtaConfigurationSection>("SeFTA");

            foreach (var server in GetAll())
            {
                var serverConfig = section.Servers.Get(server.Id);
                // Stores the whole days elapsed since a fixed base date; the int cast drops the
                // fraction of a day.
                serverConfig.LastUpdated = (int)DateTime.UtcNow.Subtract(new DateTime(2010, 1, 1)).TotalDays;
                
                // Update collections
                serverConfig.Rtus.Clear();

                // The server's list of RTUs was cleared just above, so it is rebuilt from the
                // current entries and RTUs removed from the server drop out of the saved section.
                foreach (var rtuConfigEntity in server.RtuConfigurations)
                {
                    var rtuConfig = serverConfig.Rtus.Get(rtuConfigEntity.Rtu.Id);
                    rtuConfig.Use = rtuConfigEntity.ConnectViaFta;
                }
                
                section.Servers.Add(serverConfig);
            }
        }

        public void Read(CompositeProjectFileReader reader)
        {
            var images = reader.Read<SeFtaServerEntity.SerializableImage[]>("SeFTAs");
            foreach (var image in images)
            {
                // An image with an empty id throws before an entity is inserted for it, but
                // entities inserted for earlier images stay in the repository.
                if (image.Id.Equals(Guid.Empty))
                {
                    throw new RtuAdminException();
                }
                var entity = InsertNew(image.Id);
                entity.RestoreFrom(image, new StreamingContext(StreamingContextStates.Persistence));
            }
            // One collection change notification covers the whole batch, and none is sent for an
            // empty array.
            if (images.Any())
            {
                NotifyCollectionChanged();
            }
        }
    }
}
