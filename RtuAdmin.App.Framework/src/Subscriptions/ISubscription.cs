/*
 * Subscription that starts and stops listening to reference-type entities. It can hold and resume
 * notifications, reports whether one is pending, and can be cleared or closed.
 */
namespace RtuAdmin.App.Framework.Subscriptions
{
    public interface ISubscription
    {
        bool HasNotificationPending { get; }

        void Close();
        void Clear();
        void StartListeningTo<T>(T entity) where T : class;
        void StopListeningTo<T>(T entity) where T : class;
        void NotifyChanged();
        void OnChanged<T>(T entity);

        void HoldNotifications();
        void ResumeNotifications();
    }
}
