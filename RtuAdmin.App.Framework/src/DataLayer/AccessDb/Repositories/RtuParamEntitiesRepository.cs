/*
 * Repository of RTU parameter entities paired with their serialisable images, which the base
 * class's restore points use. All behaviour comes from the base class; its logger is a child named
 * RtuParams.
 */
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    public class RtuParamEntitiesRepository : DatabaseEntityRepositoryBase<EntityParameter<RtuEntity>, EntityParameter<RtuEntity>.SerializableImage>
    {
        public RtuParamEntitiesRepository(IChangedBroadcaster<IRepository<EntityParameter<RtuEntity>>> broadcaster, IEntityFactory<EntityParameter<RtuEntity>> entityFactory, ILogger logger)
            : base(broadcaster, entityFactory, logger.GetChild("RtuParams"))
        {
        }
    }
}
