/*
 * Core entity contract: token and persistence identity, state and dirty tracking, initialisation,
 * deletion notice, update scopes, holding and resuming notifications, and ownership checks.
 */
using System;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.DataLayer
{
    public interface IEntity : IChangeListener<object>
    {
        EntityToken Token { get; }
        int PersistenceId { get; set; }
        EntityState EntityState { get; set; }
        bool IsDirty { get; set; }

        void Initialise();
        void OnDeleted();
        IDisposable GetUpdateScope();

        void HoldNotifications();
        void ResumeNotifications();

        bool IsSelfOrOwned(IEntity entity);
    }
}
