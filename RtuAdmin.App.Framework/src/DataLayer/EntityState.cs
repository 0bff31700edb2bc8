/*
 * Lifecycle state of an entity. The default value, zero, is Placeholder.
 */
namespace RtuAdmin.App.Framework.DataLayer
{
    public enum EntityState
    {
        Placeholder = 0,
        Dirty = 1,
        Clean = 2,
        Deleted = 3,
        /// <summary>
        /// Each alias shares its value with another member, so Modified equals Dirty.
        /// </summary>
        PlaceHolder = Placeholder,
        Modified = Dirty,
        Removed = Deleted,
        New = 4,
        Inserted = New
    }
}
