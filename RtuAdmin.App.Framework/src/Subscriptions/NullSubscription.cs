/*
 * An ISubscription whose calls all do nothing, usable wherever a subscription is expected without
 * a null check.
 */
namespace RtuAdmin.App.Framework.Subscriptions
{
    public class NullSubscription : ISubscription
    {
        public void Close()
        {
        }

        public void Clear()
        {
        }

        public void StartListeningTo<T>(T entity) where T : class
        {
        }

        public void StopListeningTo<T>(T entity) where T : class
        {
        }

        public void NotifyChanged()
        {
        }

        public void OnChanged<T>(T entity)
        {
        }

        public void HoldNotifications()
        {
        }

        public void ResumeNotifications()
        {
        }

        /// <summary>
        /// Always false, because nothing is ever held or queued.
        /// </summary>
        public bool HasNotificationPending { get { return false; } }
    }
}
