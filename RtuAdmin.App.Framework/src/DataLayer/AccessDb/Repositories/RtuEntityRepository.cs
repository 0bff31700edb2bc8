using System.CodeDom.Compiler;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    [GeneratedCode("T4", "VS2012")]
    public class RtuEntityRepository : DatabaseEntityRepositoryBase<RtuEntity, RtuEntity.SerializableImage>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RtuEntityRepository(IChangedBroadcaster<IRepository<RtuEntity>> broadcaster, IEntityFactory<RtuEntity> entityFactory, ILogger logger)
            : base(broadcaster, entityFactory, logger.GetChild("Rtus"))
        {
        }

        /// <summary>
        /// Returns true if the ID is valid, false otherwise.
        /// </summary>
        protected override bool IsValidPersistenceId(int persistenceId)
        {
            return persistenceId >= 1 || persistenceId < 0;
        }
    }
}
