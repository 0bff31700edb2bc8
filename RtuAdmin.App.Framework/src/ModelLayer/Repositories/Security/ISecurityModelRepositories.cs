/*
 * Contract for the security repositories: policy models built from XML entities, a dirty flag, and
 * load and save. It also inherits restore and notification control from its base interfaces.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.ModelLayer.Models.Security;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories.Security
{
    public interface ISecurityModelRepositories : IRestorableRepositories, IRepositories
    {
        IModelFromXmlEntityRepository<ISecurityPolicyModel> Policies { get; }
        bool IsDirty { get; }
        void Load();
        void Save();
    }
}
