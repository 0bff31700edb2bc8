/*
 * Entity and change listener that fills itself from a PolicyStorePolicyEntity.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.Security.Policy.Store
{
    public interface IPolicyStorePolicyModel : IEntity, IChangeListener<object>
    {
        void LoadFrom(PolicyStorePolicyEntity entity);
    }
}
