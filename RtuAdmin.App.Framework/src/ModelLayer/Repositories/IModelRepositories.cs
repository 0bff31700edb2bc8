/*
 * Groups the database-backed repositories for port pass-throughs, ports, RTUs, components, slots,
 * backplanes and protocols. It also holds a SeFta repository, the security policy model and a
 * dirty flag, with load and delete.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public interface IModelRepositories : IRepositories, IRestorableRepositories
    {
        IModelFromDbEntityRepository<IPortPassThruModel> PortPassThrus { get; }
        IModelFromDbEntityRepository<IPortModel> Ports { get; }
        IModelFromDbEntityRepository<IRtuModel> Rtus { get; }
        IModelFromDbEntityRepository<IComponentModel> Components { get; }
        IModelFromDbEntityRepository<ISlotModel> Slots { get; }
        IModelFromDbEntityRepository<IBackplaneModel> Backplanes { get; }
        IModelFromDbEntityRepository<IProtocolModel> Protocols { get; }
        ISecurityPolicyModel SecurityPolicy { get; }
        bool IsDirty { get; }
        /// <summary>
        /// This member uses plain IRepository rather than the database-backed type, so it has no
        /// DataEntityIds.
        /// </summary>
        IRepository<ISeFtaModel> SeFTAs { get; }
        void Load();

        /// <summary>
        /// Takes an untyped object rather than a typed model.
        /// </summary>
        void Delete(object item);
        
    }
}
