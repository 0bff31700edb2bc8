/*
 * Contract for an editable security role with a name, a description and an id. It keeps its
 * permissions and member users in synchronisable binding lists, can be filled from a RoleEntity,
 * reloaded or reset, and reports validation errors through IDataErrorInfo.
 */
using System.Collections.Generic;
using System.ComponentModel;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
    public interface IRoleModel : IEntity, IChangeListener<object>, INotifyPropertyChanged, IEditableObject, IDataErrorInfo
    {
        string Name { get; set; }
        /// <summary>
        /// IsPermanent and NotPermanent are both read-only, so callers cannot change either through
        /// this interface.
        /// </summary>
        bool IsPermanent { get; }

        SynchronisableBindingList<IPermissionModel> Permissions { get; }
        string Description { get; set; }
        bool NotPermanent { get; }
        bool Deleted { get; set; }
        SynchronisableBindingList<IUserModel> Users { get; }
        int Id { get; set; }

        /// <summary>
        /// Membership can be tested either by user model or by user name.
        /// </summary>
        bool HasUser(IUserModel userModel);
        bool HasUser(string username);
        void Add(IUserModel user);
        void Remove(IUserModel user);
        void LoadFrom(RoleEntity entity);

        void Add(IPermissionModel permission);
        void Remove(IPermissionModel permission);
        void Reload();

        void Reset();
        /// <summary>
        /// Removes a batch of users in one call, alongside the single-user overload.
        /// </summary>
        void Remove(IEnumerable<IUserModel> users);
    }
}
