#region Imports

using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

#endregion

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    [System.CodeDom.Compiler.GeneratedCode("T4", "VS2012")]
    public class PortPassThruModelRepository : ModelFromDbEntityRepositoryBase<IPortPassThruModel>, IChangeListener<IRepository<PortPassThruEntity>>
    {
        public PortPassThruModelRepository(IChangedBroadcaster<IRepository<IPortPassThruModel>> broadcaster, IEntityFactory<IPortPassThruModel> factory, IRepository<PortPassThruEntity> entityRepository, ILogger logger)
            : base(broadcaster, factory, logger.GetChild("TerminalServer"))
        {
            entityRepository.AddListener(this);
        }

        #region IChangeListener<IRepository<PortPassThruEntity>> Members

        void IChangeListener<IRepository<PortPassThruEntity>>.OnChange(IRepository<PortPassThruEntity> state)
        {
            OnChange(state, x => x);
        }

        #endregion
    }
}
