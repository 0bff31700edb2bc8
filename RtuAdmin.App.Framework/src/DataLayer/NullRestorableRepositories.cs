/*
 * Implements IRestorableRepositories with methods that do nothing, so callers can set, discard and
 * restore restore points with no effect.
 */
namespace RtuAdmin.App.Framework.DataLayer
{
    public class NullRestorableRepositories : IRestorableRepositories
    {
        public void SetRestorePoint()
        {
            // NO-OP
        }

        public void DiscardRestorePoint()
        {
            // NO-OP
        }

        public void RestoreFromLastRestorePoint()
        {
            // NO-OP
        }
    }
}
