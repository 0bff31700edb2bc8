/*
 * State listener that ignores every state change, for callers that need no notifications.
 */
namespace RtuAdmin.App.Framework.StateControl
{
    public class NullStateListener<T> : IStateListener<T>
    {
        public void OnStateChange(T value)
        {
        }
    }
}
