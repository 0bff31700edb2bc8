using System;
using System.ComponentModel;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Security.Policy;

namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
    /// <summary>
    /// The policy where there is none: the unsecured policy with no users, roles or permissions.
    /// Loading, saving and resetting do nothing, and securing it is not supported.
    /// </summary>
    public class NullSecurityPolicyModel : ISecurityPolicyModel
    {
        public NullSecurityPolicyModel()
        {
            Permissions = new NullRepository<IPermissionModel>();
            Users = new NullModelFromXmlEntityRepository<IUserModel>();
            Roles = new NullModelFromXmlEntityRepository<IRoleModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public EntityToken Token
        {
            get { return EntityToken.Null; }
        }

        public int PersistenceId { get; set; }

        public EntityState EntityState { get; set; }

        public bool IsDirty
        {
            get { return false; }
            set { }
        }

        public PolicyId PolicyId
        {
            get { return PolicyId.UnsecuredProjectId; }
        }

        public int NextRoleId { get; set; }

        public IRepository<IPermissionModel> Permissions { get; private set; }

        public IModelFromXmlEntityRepository<IUserModel> Users { get; private set; }

        public IModelFromXmlEntityRepository<IRoleModel> Roles { get; private set; }

        public string this[string columnName]
        {
            get { return string.Empty; }
        }

        public string Error
        {
            get { return string.Empty; }
        }

        public void OnChange(object state)
        {
        }

        public void Initialise()
        {
        }

        public void OnDeleted()
        {
        }

        public IDisposable GetUpdateScope()
        {
            return new NullDisposable();
        }

        public void HoldNotifications()
        {
        }

        public void ResumeNotifications()
        {
        }

        public bool IsSelfOrOwned(IEntity entity)
        {
            return Equals(entity);
        }

        public void SetRestorePoint()
        {
        }

        public void DiscardRestorePoint()
        {
        }

        public void RestoreFromLastRestorePoint()
        {
        }

        public void Reset()
        {
        }

        public void MakeSecure()
        {
            throw new NotSupportedException();
        }

        public void LoadFrom(ISecurityPolicyEntity entity)
        {
        }

        public void Save()
        {
        }

        public void Load()
        {
        }

        public void Reload()
        {
        }

        public void Clear()
        {
        }

        private class NullModelFromXmlEntityRepository<T> : NullRepository<T>, IModelFromXmlEntityRepository<T> where T : IEntity
        {
            public void Load()
            {
            }

            public void Clear()
            {
            }
        }
    }
}
