/*
 * Contract for a security policy that owns repositories of permissions, users and roles. It can be
 * loaded from an ISecurityPolicyEntity, saved, loaded, reloaded, cleared, reset or made secure.
 */
using System.ComponentModel;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Security.Policy;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
    public interface ISecurityPolicyModel : IEntity, IChangeListener<object>, IDataErrorInfo, INotifyPropertyChanged, IRestorableRepositories
    {
        PolicyId PolicyId { get; }
        /// <summary>
        /// Shares its name with the NextRoleId member of IModelFromXmlEntityRepository, which the
        /// Users and Roles repositories also expose.
        /// </summary>
        int NextRoleId { get; set; }
        IRepository<IPermissionModel> Permissions { get; }
        IModelFromXmlEntityRepository<IUserModel> Users { get; }
        IModelFromXmlEntityRepository<IRoleModel> Roles { get; }

        void Reset();
        void MakeSecure();
        void LoadFrom(ISecurityPolicyEntity entity);
        void Save();
        void Load();
        void Reload();
        void Clear();
    }
}
