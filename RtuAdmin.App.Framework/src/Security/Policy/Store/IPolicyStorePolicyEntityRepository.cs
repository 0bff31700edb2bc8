/*
 * Repository of PolicyStorePolicyEntity objects that joins the entity and plain repository
 * contracts with holdable notifications, and can be saved and loaded.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories;

namespace RtuAdmin.App.Framework.Security.Policy.Store
{
    public interface IPolicyStorePolicyEntityRepository : IEntityRepository<PolicyStorePolicyEntity>, IRepository<PolicyStorePolicyEntity>, IHoldableNotifier
    {
        void Save();
        void Load();
    }
}
