using System.CodeDom.Compiler;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    [GeneratedCode("T4", "VS2012")]
    public class BackplaneEntityRepository : DatabaseEntityRepositoryBase<BackplaneEntity, BackplaneEntity.SerializableImage>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public BackplaneEntityRepository(IChangedBroadcaster<IRepository<BackplaneEntity>> broadcaster, IEntityFactory<BackplaneEntity> entityFactory, ILogger logger)
            : base(broadcaster, entityFactory, logger.GetChild("Backplanes"))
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
