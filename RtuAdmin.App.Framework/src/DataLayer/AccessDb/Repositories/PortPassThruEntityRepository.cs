using System.CodeDom.Compiler;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using Zalnemex.Utilities.Logging;


namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    [GeneratedCode("T4", "VS2012")]
    public class PortPassThruEntityRepository : DatabaseEntityRepositoryBase<PortPassThruEntity, PortPassThruEntity.SerializableImage>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PortPassThruEntityRepository(IChangedBroadcaster<IRepository<PortPassThruEntity>> broadcaster, IEntityFactory<PortPassThruEntity> entityFactory, ILogger logger)
            : base(broadcaster, entityFactory, logger.GetChild("TerminalServer"))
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
