/*
 * Builds DcpCommand objects for session, file and shell operations, and exposes the text and
 * binary formatters that turn a command's fields into a request. The transport adapter reads each
 * command's first field as an int session id. After a write, it uses GetFileReadCommand with an
 * empty path to fetch the reply.
 */
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;


namespace RtuAdmin.Framework.Protocol.DCP
{
    public interface IDcpCommandBuilder
    {
        IDcpTextFormatter TextFormatter { get; }

        IDcpBinaryFormatter BinaryFormatter { get; }

        DcpCommand GetOpenSessionCommand();
        
        DcpCommand GetCloseSessionCommand(int sessionId);

        DcpCommand GetFileReadCommand(int sessionId, string filePath);

        DcpCommand GetFileWriteCommand(int connectionHandle, string fileIdentifier, byte[] file, int segmentIndex);
        
        DcpCommand GetFileAppendCommand(int connectionHandle, string fileIdentifier, byte[] file, int segmentIndex);

        DcpCommand GetOpenShellCommand(int sessionId, string command);

        DcpCommand GetExecuteShellCommand(int sessionId, string command);

        DcpCommand GetCloseShellCommand(int sessionId, string command);

        /// <summary>
        /// Takes an optional next transaction number, which defaults to 0.
        /// </summary>
        void Reset(int nextTransactionNumber = 0);
    }
}
