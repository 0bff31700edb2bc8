/*
 * DCP result codes: Unknown is 0, Succeeded 1, and Failed through NotOpen 2 to 6. UnknownCommand
 * starts a second range at 0x80, so CannotOpenFile is 0x81.
 */
namespace RtuAdmin.Framework.Protocol.DCP.Constants
{
    public enum DcpResultCodes
    {
        Unknown = 0,
        Succeeded = 1,
        Failed,
        OutOfSequenceTransaction,
        ServiceNotAvailable,
        AlreadyOpen,
        NotOpen,

        UnknownCommand = 0x80,
        CannotOpenFile
    }
}
