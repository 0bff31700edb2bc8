using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories.Security
{
    /// <summary>
    /// Keeps user models in step with the user entity repository and registers itself as that
    /// repository's listener on construction.
    /// </summary>
    public class UserModelRepository : RepositoryBase<IUserModel>, IChangeListener<IRepository<UserEntity>>, IModelFromXmlEntityRepository<IUserModel>
    {
        private readonly IEntityRepository<UserEntity> _entityRepository;

        public UserModelRepository(IChangedBroadcaster<IRepository<IUserModel>> broadcaster, IEntityFactory<IUserModel> entityFactory, IEntityRepository<UserEntity> entityRepository, ILogger logger) : base(broadcaster, entityFactory, logger)
        {
            _entityRepository = entityRepository;
            entityRepository.AddListener(this);
        }

        public void OnChange(IRepository<UserEntity> state)
        {
            OnChange(state, x => x);
        }

        /// <summary>
        /// Makes a user model for every user entity, under the entity's token, and marks the
        /// repository clean, since loading does not count as an edit.
        /// </summary>
        public void Load()
        {
            foreach (var userEntity in _entityRepository.GetAll())
            {
                var user = GetByToken(userEntity.Token);
                user.LoadFrom(userEntity);
            }
            IsDirty = false;
        }
    }
}
