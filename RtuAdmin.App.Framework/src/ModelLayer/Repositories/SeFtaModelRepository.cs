/*
 * Keeps ISeFtaModel models in step with the SeFtaServerEntity repository: the constructor
 * registers this instance as that repository's listener, and each change notification goes to the
 * base OnChange with an identity mapping, so every server entity is used as it is.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Models;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public class SeFtaModelRepository : ModelFromDbEntityRepositoryBase<ISeFtaModel>, RtuAdmin.App.Utilities.IChangeListener<IRepository<SeFtaServerEntity>>
    {
        public SeFtaModelRepository(IChangedBroadcaster<IRepository<ISeFtaModel>> broadcaster,
                                    IEntityFactory<ISeFtaModel> entityFactory,
                                    IModelRepositories repositories,
                                    IEntityRepository<SeFtaServerEntity> entityRepository,
                                    ILogger logger)
            : base(broadcaster, entityFactory, logger.GetChild("FTAs"))
        {
            entityRepository.AddListener(this);
        }

        /// <summary>
        /// Explicit interface implementation, so this handler is reachable only through the
        /// listener interface and not as a public member of the repository.
        /// </summary>
        void RtuAdmin.App.Utilities.IChangeListener<IRepository<SeFtaServerEntity>>.OnChange(IRepository<SeFtaServerEntity> state)
        {
            OnChange<SeFtaServerEntity>(state, x => x);
        }
    }
}
