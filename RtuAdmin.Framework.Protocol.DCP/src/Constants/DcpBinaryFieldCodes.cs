/*
 * Codes naming binary DCP field kinds: Byte through String are 1 to 5, and Delimiter is 224.
 */
namespace RtuAdmin.Framework.Protocol.DCP.Constants
{
    public enum DcpBinaryFieldCodes
    {
        Byte = 1,
        Bytes,
        UInt16,
        UInt32,
        String,
        
        Delimiter = 224
    }
}
