/*
 * Three access levels numbered explicitly from FULL=1 to LIMITED=3, so 0 names none.
 */
namespace RtuAdmin.App.Security
{
    public enum AccessLevel
    {
        FULL = 1,
        RESTRICTED = 2,
        LIMITED = 3
    }
}
