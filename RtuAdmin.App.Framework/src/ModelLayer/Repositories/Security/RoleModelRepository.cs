/*
 * Keeps role models in step with stored role entities. The constructor subscribes this repository
 * to the entity repository, and each change there is passed to the base class's OnChange with an
 * identity mapping. Load copies each stored entity's data into the model found by that entity's
 * token. IsDirty is cleared only after every role has loaded.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories.Security
{
    public class RoleModelRepository : RepositoryBase<IRoleModel>, IChangeListener<IRepository<RoleEntity>>, IModelFromXmlEntityRepository<IRoleModel>
    {
        private readonly IEntityRepository<RoleEntity> _entityRepository;

        public RoleModelRepository(IChangedBroadcaster<IRepository<IRoleModel>> broadcaster, IEntityFactory<IRoleModel> entityFactory, IEntityRepository<RoleEntity> entityRepository, ILogger logger) : base(broadcaster, entityFactory, logger)
        {
            _entityRepository = entityRepository;
            entityRepository.AddListener(this);
        }

        public void OnChange(IRepository<RoleEntity> state)
        {
            OnChange(state, x => x);
        }

        public void Load()
        {
            foreach (var roleEntity in _entityRepository.GetAll())
            {
                // Relies on a model already existing for each entity's token. A null result here
                // would fail at LoadFrom.
                var role = GetByToken(roleEntity.Token);
                role.LoadFrom(roleEntity);
            }
            IsDirty = false;
        }
    }
}
