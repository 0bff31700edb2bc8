/*
 * Keeps a repository of backup point models in step with a repository of BackupPointEntity
 * records. At construction it registers itself as a listener on the entity repository. Change
 * notifications are forwarded to the base OnChange with an identity mapping. Load copies each
 * entity's data onto the model looked up by the entity's token. This happens inside an update
 * scope, and the dirty flag is then cleared.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public class BackupRecordModelRepository : RepositoryBase<IBackupPointModel>, IChangeListener<IRepository<BackupPointEntity>>,
        IModelFromXmlEntityRepository<IBackupPointModel>, IBackupRecordModelRepository
    {
        private readonly IEntityRepository<BackupPointEntity> _entityRepository;

        public BackupRecordModelRepository(IChangedBroadcaster<IRepository<IBackupPointModel>> broadcaster, IEntityFactory<IBackupPointModel> entityFactory, IEntityRepository<BackupPointEntity> entityRepository, ILogger logger) : base(broadcaster, entityFactory, logger)
        {
            _entityRepository = entityRepository;
            // Because registration happens in the constructor, entity changes reach this
            // repository from the moment it exists.
            entityRepository.AddListener(this);
        }

        public void OnChange(IRepository<BackupPointEntity> state)
        {
            // The entity state is passed through unchanged as the mapped value.
            OnChange(state, x => x);
        }

        public void Load()
        {
            using (GetUpdateScope())
            {
                foreach (var entity in _entityRepository.GetAll())
                {
                    var model = GetByToken(entity.Token);
                    model.LoadFrom(entity);
                }
                // Clearing the flag inside the scope makes the freshly loaded data count as
                // unmodified.
                IsDirty = false;
            }
        }
    }
}
