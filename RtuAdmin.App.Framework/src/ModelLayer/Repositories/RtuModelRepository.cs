/*
 * Repository of RTU models that listens to the RTU entity repository and to the port, component
 * and pass-through model repositories. Each change notification is handed to the inherited
 * OnChange together with a selector that maps each item to its RTU.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public class RtuModelRepository : ModelFromDbEntityRepositoryBase<IRtuModel>,
        IChangeListener<IRepository<IPortModel>>,
        IChangeListener<IRepository<IComponentModel>>,
        IChangeListener<IRepository<IPortPassThruModel>>,
        IChangeListener<IRepository<RtuEntity>>
    {
        public RtuModelRepository(IChangedBroadcaster<IRepository<IRtuModel>> broadcaster, IEntityFactory<IRtuModel> entityFactory, IModelRepositories repositories, IEntityRepository<RtuEntity> entityRepository, ILogger logger)
            : base(broadcaster, entityFactory, logger.GetChild("RTUs"))
        {
            // Registering in the constructor means notifications can arrive as soon as the object
            // is built, and the other repositories keep a reference to this one.
            entityRepository.AddListener(this);
            repositories.Ports.AddListener(this);
            repositories.Components.AddListener(this);
            repositories.PortPassThrus.AddListener(this);
        }

        void IChangeListener<IRepository<IComponentModel>>.OnChange(IRepository<IComponentModel> state)
        {
            // Items not attached to an RTU are filtered out so the selector never yields null.
            OnChange(
                state.SearchFor(x => x.Rtu != null),
                x => x.Rtu);
        }

        void IChangeListener<IRepository<IPortModel>>.OnChange(IRepository<IPortModel> state)
        {
            OnChange(
                state.SearchFor(x => x.Rtu != null),
                x => x.Rtu);
        }

        void IChangeListener<IRepository<IPortPassThruModel>>.OnChange(IRepository<IPortPassThruModel> state)
        {
            OnChange(
                state.SearchFor(x => x.Rtu != null),
                x => x.Rtu);
        }

        void IChangeListener<IRepository<RtuEntity>>.OnChange(IRepository<RtuEntity> state)
        {
            // Entities are RTU records themselves, so each maps to itself.
            OnChange(state, x => x);
        }
    }
}
