#pragma warning disable 1591

using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    [GeneratedCode("T4", "VS2012")]
    public class ProtocolModelRepository
        : ModelFromDbEntityRepositoryBase<IProtocolModel>,
            IChangeListener<IRepository<ProtocolEntity>>
    {
        public ProtocolModelRepository(IChangedBroadcaster<IRepository<IProtocolModel>> broadcaster,
            IEntityFactory<IProtocolModel> factory, IRepository<ProtocolEntity> entityRepository,
            ILogger logger)
            : base(broadcaster, factory, logger.GetChild("Protocols"))
        {
            entityRepository.AddListener(this);
        }

        void IChangeListener<IRepository<ProtocolEntity>>.OnChange(IRepository<ProtocolEntity> state)
        {
            OnChange<ProtocolEntity>(state, x => x);
        }
    }

    [GeneratedCode("T4", "VS2012")]
    public class BackplaneModelRepository
        : ModelFromDbEntityRepositoryBase<IBackplaneModel>,
            IChangeListener<IRepository<BackplaneEntity>>
    {
        public BackplaneModelRepository(IChangedBroadcaster<IRepository<IBackplaneModel>> broadcaster,
            IEntityFactory<IBackplaneModel> factory, IRepository<BackplaneEntity> entityRepository,
            ILogger logger)
            : base(broadcaster, factory, logger.GetChild("Backplanes"))
        {
            entityRepository.AddListener(this);
        }

        void IChangeListener<IRepository<BackplaneEntity>>.OnChange(IRepository<BackplaneEntity> state)
        {
            OnChange<BackplaneEntity>(state, x => x);
        }
    }

    [GeneratedCode("T4", "VS2012")]
    public class SlotModelRepository
        : ModelFromDbEntityRepositoryBase<ISlotModel>,
            IChangeListener<IRepository<SlotEntity>>
    {
        public SlotModelRepository(IChangedBroadcaster<IRepository<ISlotModel>> broadcaster,
            IEntityFactory<ISlotModel> factory, IRepository<SlotEntity> entityRepository,
            ILogger logger)
            : base(broadcaster, factory, logger.GetChild("Slots"))
        {
            entityRepository.AddListener(this);
        }

        void IChangeListener<IRepository<SlotEntity>>.OnChange(IRepository<SlotEntity> state)
        {
            OnChange<SlotEntity>(state, x => x);
        }
    }

    [GeneratedCode("T4", "VS2012")]
    public class ComponentModelRepository
        : ModelFromDbEntityRepositoryBase<IComponentModel>,
            IChangeListener<IRepository<ComponentEntity>>
    {
        public ComponentModelRepository(IChangedBroadcaster<IRepository<IComponentModel>> broadcaster,
            IEntityFactory<IComponentModel> factory, IRepository<ComponentEntity> entityRepository,
            ILogger logger)
            : base(broadcaster, factory, logger.GetChild("Components"))
        {
            entityRepository.AddListener(this);
        }

        void IChangeListener<IRepository<ComponentEntity>>.OnChange(IRepository<ComponentEntity> state)
        {
            OnChange<ComponentEntity>(state, x => x);
        }
    }

    [GeneratedCode("T4", "VS2012")]
    public class PortModelRepository
        : ModelFromDbEntityRepositoryBase<IPortModel>,
            IChangeListener<IRepository<PortEntity>>
    {
        public PortModelRepository(IChangedBroadcaster<IRepository<IPortModel>> broadcaster,
            IEntityFactory<IPortModel> factory, IRepository<PortEntity> entityRepository,
            ILogger logger)
            : base(broadcaster, factory, logger.GetChild("Ports"))
        {
            entityRepository.AddListener(this);
        }

        void IChangeListener<IRepository<PortEntity>>.OnChange(IRepository<PortEntity> state)
        {
            OnChange<PortEntity>(state, x => x);
        }
    }
}
