/*
 * An IEntity whose calls have no effect. Its token is EntityToken.Null, its lifecycle and
 * notification methods are empty, and IsDirty always reads false.
 */
namespace RtuAdmin.App.Framework.DataLayer
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using LegacyInterop;

    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    public class NullEntity : IEntity
    {
        public void OnChange(object state)
        {
        }

        public EntityToken Token
        {
            get { return EntityToken.Null; }
        }

        public int PersistenceId { get; set; }

        public EntityState EntityState { get; set; }

        public void Initialise()
        {
        }

        public void OnDeleted()
        {
        }

        /// <summary>
        /// Code that opens update scopes must not pass this entity.
        /// </summary>
        public IDisposable GetUpdateScope()
        {
            throw new NotSupportedException();
        }

        public void HoldNotifications()
        {
        }

        public void ResumeNotifications()
        {
        }

        /// <summary>
        /// Uses default reference equality, so only this same instance counts.
        /// </summary>
        public bool IsSelfOrOwned(IEntity entity)
        {
            return Equals(entity);
        }

        public bool IsDirty
        {
            get { return false; }
            // Any assignment throws, even an assignment of false.
            set { throw new InvalidOperationException(); }
        }
    }
}
