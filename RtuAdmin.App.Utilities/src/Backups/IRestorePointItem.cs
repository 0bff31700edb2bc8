namespace RtuAdmin.App.Utilities.Backups
{
    /// <summary>
    /// One backed-up directory or file of a restore point.
    /// </summary>
    public interface IRestorePointItem
    {
        bool Restore();

        void Discard();
    }
}
