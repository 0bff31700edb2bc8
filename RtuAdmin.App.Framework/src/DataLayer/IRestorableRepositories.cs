/*
 * Sets a restore point, discards it, or restores from the last one, across repositories.
 */
namespace RtuAdmin.App.Framework.DataLayer
{
    public interface IRestorableRepositories
    {
        void SetRestorePoint();
        void DiscardRestorePoint();
        void RestoreFromLastRestorePoint();
    }
}
