/*
 * A stack of restore points with push, discard and pop operations.
 */
namespace RtuAdmin.App.Framework.DataLayer
{
    public interface IRestorePointsStack
    {
        void Push();
        void Discard();
        void Pop();
    }
}
