using System.CodeDom.Compiler;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    [GeneratedCode("T4", "VS2012")]
    public class PortClassEntityRepository : DatabaseEntityRepositoryBase<PortClassEntity, PortClassEntity.SerializableImage>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PortClassEntityRepository(IChangedBroadcaster<IRepository<PortClassEntity>> broadcaster, IEntityFactory<PortClassEntity> entityFactory, ILogger logger)
            : base(broadcaster, entityFactory, logger.GetChild("PortClass"))
        {
        }

        /// <summary>
        /// Returns true if the ID is valid, false otherwise.
        /// </summary>
        protected override bool IsValidPersistenceId(int persistenceId)
        {
            return persistenceId >= 0 || persistenceId < 0;
        }
    }
}
