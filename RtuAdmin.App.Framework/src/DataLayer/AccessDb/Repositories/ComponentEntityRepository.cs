using System.CodeDom.Compiler;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    [GeneratedCode("T4", "VS2012")]
    public class ComponentEntityRepository : DatabaseEntityRepositoryBase<ComponentEntity, ComponentEntity.SerializableImage>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ComponentEntityRepository(IChangedBroadcaster<IRepository<ComponentEntity>> broadcaster, IEntityFactory<ComponentEntity> entityFactory, ILogger logger)
            : base(broadcaster, entityFactory, logger.GetChild("Components"))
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
