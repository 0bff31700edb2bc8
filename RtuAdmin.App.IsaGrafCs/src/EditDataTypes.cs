/*
 * Lists the kinds of editable value; Unknown is -1, so the others count from 0.
 */
namespace RtuAdmin.App.IsaGrafCs
{
    public enum EditDataTypes
    {
        Integer,
        Float,
        Boolean,
        String,
        UnsignedInteger,
        Unknown = -1
    }
}
