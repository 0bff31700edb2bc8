/*
 * Stands in for a user that passes every role and permission check and otherwise does nothing.
 * Lifecycle, notification and edit methods are empty bodies, validation reports no errors, and
 * IsDirty always reads false. GetUpdateScope and LoadFrom throw NotImplementedException. Token is
 * never assigned, so it keeps its default value.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using Zalnemex.Security;

namespace RtuAdmin.App.Framework.ModelLayer.Models.Security
{
    /// <summary>
    /// A user model that can perform any action. All other aspects are stubs.
    /// </summary>
    public class CanDoAnythingUserModel: IUserModel
    {
        #region Member methods
        public void OnChange(object state)
        {
        }

        public EntityToken Token { get; private set; }

        public int PersistenceId { get; set; }

        public EntityState EntityState { get; set; }

        public void Initialise()
        {
        }

        public void OnDeleted()
        {
        }

        public virtual bool IsSelfOrOwned(IEntity entity)
        {
            // The class does not override Equals, so this is reference equality and is true only
            // for this same instance.
            return Equals(entity);
        }

        public bool IsDirty
        {
            get { return false; }
            // Any assignment throws, including false, which ModelBase does accept.
            set { throw new InvalidOperationException(); }
        }

        public IDisposable GetUpdateScope()
        {
            throw new NotImplementedException();
        }

        public void HoldNotifications()
        { }

        public void ResumeNotifications()
        { }
        #endregion

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public CanDoAnythingUserModel()
        {
            // Only UserName is initialised; the other strings start as null and every flag as
            // false.
            UserName = string.Empty;
        }

        /// <summary>
        /// Date user was last edited.
        /// </summary>
        public DateTime? WhenEdited { get; set; }

        #region Implementation of IUser

        public string UserName { get; set; }

        public string PasswordHash { get; set; }

        /// <summary>
        /// No code assigns this or NotPermanent, so both always read false.
        /// </summary>
        public bool IsPermanent { get; private set; }

        public string Email { get; set; }
        public string Description { get; set; }

        public bool NotPermanent { get; private set; }

        public bool Active { get; set; }
        public bool Deleted { get; set; }

        public bool ChangePassword { get; set; }

        public bool IsInRole(string roleName)
        {
            // Returns true for any role name, including null or empty.
            return true;
        }

        public bool HasPermission(params PermissionID[] permissionId)
        {
            // Returns true for any permissions, including an empty array.
            return true;
        }

        #endregion

        #region Implementation of IModelBase

        public void LoadFrom(UserEntity entity)
        {
            throw new NotImplementedException();
        }

        public void Reset()
        {
        }

        #endregion

        #region Implementation of IDataErrorInfo

        public string this[string columnName]
        {
            get { return string.Empty; }
        }

        public string Error
        {
            get { return string.Empty; }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Declared for the interface but never raised.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Implementation of IEditableObject

        public void BeginEdit()
        {
        }

        public void EndEdit()
        {
        }

        public void CancelEdit()
        {
        }

        #endregion
    }
}
