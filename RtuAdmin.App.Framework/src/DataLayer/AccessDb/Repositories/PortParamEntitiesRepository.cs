/*
 * Concrete repository for port parameter entities: all of its behaviour comes from
 * DatabaseEntityRepositoryBase, with the entity type and its SerializableImage fixed as type
 * arguments and the logger narrowed to a PortParams child.
 */
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;
using IChangedBroadcaster = RtuAdmin.App.Framework.IChangedBroadcaster<RtuAdmin.App.Framework.IRepository<RtuAdmin.App.Framework.DataLayer.AccessDb.Entities.EntityParameter<RtuAdmin.App.Framework.DataLayer.AccessDb.Entities.PortEntity>>>;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    public class PortParamEntitiesRepository : DatabaseEntityRepositoryBase<EntityParameter<PortEntity>, EntityParameter<PortEntity>.SerializableImage>
    {
        public PortParamEntitiesRepository(IChangedBroadcaster broadcaster, IEntityFactory<EntityParameter<PortEntity>> entityFactory, ILogger logger)
            : base(broadcaster, entityFactory, logger.GetChild("PortParams"))
        {
        }
    }
}
