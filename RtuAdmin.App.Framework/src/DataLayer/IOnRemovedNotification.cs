/*
 * Implemented by objects that take a removal notification through OnRemoved.
 */
namespace RtuAdmin.App.Framework.DataLayer
{
    public interface IOnRemovedNotification
    {
        void OnRemoved();
    }
}
