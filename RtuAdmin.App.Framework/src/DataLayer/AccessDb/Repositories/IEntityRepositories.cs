/*
 * Groups the Access database repositories for Rtus, ports, pass-throughs, components, slots,
 * backplanes, port classes, protocols and parameter tables, and adds restore points. Load and Save
 * work over an OleDbConnection that the caller supplies. PreSave, PostSave and PostLoad are
 * separate hooks, and only the last two receive the user configuration.
 */
using System.Data.OleDb;
using RtuAdmin.App.Framework.Config;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Repositories;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    public interface IEntityRepositories : IRepositories, IRestorableRepositories
    {
        IDatabaseEntityRepository<RtuEntity> Rtus { get; }
        IDatabaseEntityRepository<PortPassThruEntity> PortPassThrus { get; }
        IDatabaseEntityRepository<PortEntity> Ports { get; }
        IDatabaseEntityRepository<ComponentEntity> Components { get; }
        IDatabaseEntityRepository<SlotEntity> Slots { get; }
        IDatabaseEntityRepository<BackplaneEntity> Backplanes { get; }
        IDatabaseEntityRepository<PortClassEntity> PortClasses { get; }
        /// <summary>
        /// Each parameter repository holds EntityParameter values typed to the entity that owns
        /// them.
        /// </summary>
        IDatabaseEntityRepository<EntityParameter<PortEntity>> PortParams { get; }
        IDatabaseEntityRepository<ProtocolEntity> Protocols { get; }
        IDatabaseEntityRepository<EntityParameter<RtuEntity>> RtuParams { get; }

        void Load(OleDbConnection conn);
        void Save(OleDbConnection conn);

        void PreSave();
        void PostSave(IUserConfiguration userConfiguration);
        void PostLoad(IUserConfiguration userConfiguration);
    }
}
