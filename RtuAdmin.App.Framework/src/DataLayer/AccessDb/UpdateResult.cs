/*
 * Outcome of an update. The default value, zero, is Unknown.
 */
namespace RtuAdmin.App.Framework.DataLayer.AccessDb
{
    public enum UpdateResult
    {
        Unknown = 0,
        NoChange = 1,
        Changed = 2
    }
}
