/*
 * Outcome of a project save; Unknown, value zero, is the default.
 */
namespace RtuAdmin.App.Framework
{
    public enum ProjectSaveResult
    {
        Unknown,
        Succeeded,
        Failed
    }
}
