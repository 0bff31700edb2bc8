/*
 * Suspends the notifier's notifications for the life of a using block, calling ResumeNotifications
 * when the scope is disposed.
 */
using System;
using RtuAdmin.App.Framework.ModelLayer.Repositories;

namespace RtuAdmin.App.Framework.DataLayer
{
    public class HoldNotificationsScope : IDisposable
    {
        private readonly IHoldableNotifier _notifier;

        public HoldNotificationsScope(IHoldableNotifier notifier)
        {
            _notifier = notifier;
            _notifier.HoldNotifications();
        }

        /// <summary>
        /// Dispose is implemented explicitly, so it is reachable only through IDisposable, for
        /// example by a using statement.
        /// </summary>
        void IDisposable.Dispose()
        {
            _notifier.ResumeNotifications();
        }
    }
}
