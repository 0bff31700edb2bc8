/*
 * Four import modes; Replace is 0, so default(ImportMode) is Replace.
 */
namespace RtuAdmin.App.Framework.Excel
{
    public enum ImportMode
    {
        Replace,

        Merge,
        Append,
        Update
    }
}
