/*
 * Contract for an editable user account with a user name, password hash, email and description. It
 * also carries active, deleted and change-password flags and an optional last-edit time, answers
 * role and permission queries, and loads from a UserEntity.
 */
using System;
using System.ComponentModel;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
    public interface IUserModel : IEntity, IChangeListener<object>, IDataErrorInfo, INotifyPropertyChanged, IEditableObject
    {
        /// <summary>
        /// The value is nullable, so a user may carry no edit time at all.
        /// </summary>
        DateTime? WhenEdited { get; set; }
        string UserName { get; set; }
        string PasswordHash { get; set; }
        bool IsPermanent { get; }
        string Email { get; set; }
        string Description { get; set; }
        bool NotPermanent { get; }
        bool Active { get; set; }
        bool Deleted { get; set; }
        bool ChangePassword { get; set; }

        bool IsInRole(string roleName);
        /// <summary>
        /// Takes any number of PermissionID values through params, and a call with none passes an
        /// empty array.
        /// </summary>
        bool HasPermission(params PermissionID[] permissionId);
        void LoadFrom(UserEntity entity);
        void Reset();
    }
}
