/*
 * Dialog states numbered explicitly from 1 to 3; the default value 0 matches no member.
 */
namespace RtuAdmin.App
{
    public enum RTUStDlgState
    {
        INITIALIZING     = 1,
        INITIALIZED      = 2,
        KF_INIT_ERROR    = 3,
    } ;
}
