/*
 * Sends a DCP command through the lower channel's file transfer and exposes the reply as a task.
 * Start renders the command fields into path text, then picks a state. If the text formatter
 * consumed every field, the text is sent as a file read and the file read back is the response.
 * Otherwise all fields are uploaded as a binary file under that text, and on success a follow-up
 * read for the same session fetches the response. Both states set Outcome, Response and ResultText
 * on the adapter and complete the task Start created. Because each Start replaces the shared task
 * source and state, only one command should be in flight at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.Transactions;
using RtuAdmin.Framework.Protocol.DCP.Transactions;


namespace RtuAdmin.Framework.Protocol.DCP.TransportAdapter
{
    public class DcpTransportAdapter : IDcpTransportAdapter
    {
        private readonly IDcpCommandBuilder _commandBuilder;
        private readonly ILogger _logger;
        private readonly IDataChannel _lowerDataChannel;
        /// <summary>
        /// Created anew by each Start and completed by whichever state finishes the exchange, with
        /// the adapter itself as the result.
        /// </summary>
        private TaskCompletionSource<IDcpResponseResult> _taskCompletionSource;
        /// <summary>
        /// Current send step. A write state replaces it with a read state once the write succeeds.
        /// </summary>
        private IDcpTransportState _state;
        /// <summary>
        /// Taken from the first command field and reused for the follow-up read after a write.
        /// </summary>
        private int _sessionId;

        public DcpTransportAdapter(IDcpCommandBuilder commandBuilder, IDataChannel lowerDataChannel, ILogger logger)
        {
            _commandBuilder = commandBuilder;
            _lowerDataChannel = lowerDataChannel;
            _logger = logger.GetChild("Adapter");
            // Defaults keep the result properties non-null before the first exchange completes.
            Outcome = Outcome.Unknown;
            ResultText = "";
            Response = new byte[0];
        }

        public Task<IDcpResponseResult> Start(DcpCommand command, CancellationToken cancellationToken)
        {
            _taskCompletionSource = new TaskCompletionSource<IDcpResponseResult>();
            try
            {
                // Materialized once because the fields are indexed, counted and handed to a state.
                var fields = command.Fields.ToArray();
                // The first field must be a boxed int. A missing or differently typed field throws
                // here, and the task faults through the catch below.
                _sessionId = (int)fields[0];
                var carrier = _lowerDataChannel.FileTransfer;

                var dcpPrefix = carrier.DcpPrefix;
                var maxPathLength = carrier.MaxPathLength;

                // Capacity 0 with a maximum capacity of maxPathLength, so text longer than the
                // lower layer's path limit makes Append throw and the task faults.
                var commandText = new StringBuilder(0, maxPathLength);
                commandText.Append(dcpPrefix);
                // For example, 4 fields with a returned count of 2 take the write path, while 4
                // with 4 take the read path.
                var count = _commandBuilder.TextFormatter.AppendFormat(fields, commandText);

                if (count != fields.Count())
                {
                    _state = new DcpTransportWriteState(this, fields, carrier, _commandBuilder, _logger, _sessionId);
                }
                else // no extra fields - DCP read command
                {
                    // Only the read path closes the text with the delimiter. On the write path the
                    // delimiter goes into the binary body instead.
                    _commandBuilder.TextFormatter.AppendDelimiter(commandText);
                    _state = new DcpTransportReadState(this, carrier, _commandBuilder, _logger);
                }

                // The task normally completes later, from the state's listener callback.
                _state.Send(commandText.ToString());
            }
            catch (Exception exception)
            {
                // Build or send failures reach the caller as a task exception, and Outcome becomes
                // Failed for GetOutcome.
                _logger.WarnException("Transaction exception.", exception);
                ResultText = "Transaction failed.";
                Outcome = Outcome.Failed;
                _taskCompletionSource.SetException(exception);
            }
            return _taskCompletionSource.Task;
        }

        public byte[] Response { get; private set; }

        public Outcome Outcome { get; private set; }

        public string ResultText { get; private set; }

        public Outcome GetOutcome(Task task, CancellationTokenSource cancellationTokenSource)
        {
            // Starts from the outcome the states recorded.
            var taskOutcome = Outcome;

            // A faulted task always yields Failed, and the inner exception is logged when present.
            if (task.IsFaulted)
            {
                taskOutcome = Outcome.Failed;
                if (task.Exception != null && task.Exception.InnerException != null)
                {
                    _logger.WarnException("Transaction task exception.", task.Exception.InnerException);
                }
                else
                {
                    _logger.Warn("Transaction task fault.");
                }
            }
            else if (taskOutcome != Outcome.Succeeded && cancellationTokenSource.IsCancellationRequested)
            {
                taskOutcome = Outcome.Failed;
                _logger.Debug("Transaction timeout.");
            }

            return taskOutcome;
        }

        /// <summary>
        /// Sends the command text as the path of a file read, and treats the file read back as the
        /// DCP response.
        /// </summary>
        public class DcpTransportReadState : IDcpTransportState, ITransactionListener<IFile>
        {
            private readonly DcpTransportAdapter _adapter;
            private readonly IDcpCommandBuilder _commandBuilder;
            private readonly ILogger _logger;
            private readonly IFileTransferTransactions _lowerLayerFileTransfers;

            public DcpTransportReadState(DcpTransportAdapter adapter, IFileTransferTransactions lowerLayerFileTransfers,
                                            IDcpCommandBuilder commandBuilder, ILogger logger)
            {
                _adapter = adapter;
                _lowerLayerFileTransfers = lowerLayerFileTransfers;
                _commandBuilder = commandBuilder;
                _logger = logger;
            }

            void ITransactionListener<IFile>.OnCompleted(TransactionResult<IFile> value)
            {
                _adapter.Outcome = value.Outcome;
                // A null file is replaced with a NullFile so the length check and ReadAllBytes
                // below have an object to use.
                if (value.Value == null)
                {
                    value.Value = new NullFile();
                }
                // An empty reply counts as Failed even when the lower transaction succeeded, which
                // overrides the assignment above.
                _adapter.Outcome = value.Value.Length == 0 ? Outcome.Failed : value.Outcome;

                _adapter.Response = value.Value.ReadAllBytes();
                // ResultText is the outcome's enum name, for example "Failed".
                _adapter.ResultText = _adapter.Outcome.ToString();

                // Hands the adapter to the waiting task. The null check skips completion when no
                // task source exists.
                _adapter._taskCompletionSource?.SetResult(_adapter);
            }

            void ITransactionListener<IFile>.OnProgressUpdate(TransactionProgress value)
            {
            }

            public void Send(string commandText)
            {
                _logger.Debug("DCP Sending {0} via file read.", commandText);
                _lowerLayerFileTransfers.ReadFile(commandText, this, ReadFileMode.ReadExistingFile, ConnectionLostTolerance.Fail, NLog.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Used when the fields do not all fit the text. It uploads them as a binary file, then
        /// chains a read state on the same adapter to collect the reply.
        /// </summary>
        internal class DcpTransportWriteState : IDcpTransportState, ITransactionListener<Outcome>
        {
            private readonly DcpTransportAdapter _adapter;
            private readonly IDcpCommandBuilder _commandBuilder;
            private readonly List<object> _fields;
            private readonly ILogger _logger;
            private readonly IFileTransferTransactions _lowerLayerFileTransfers;
            private readonly int _sessionId;
            private DcpTransportAdapter _readAdapter;

            public DcpTransportWriteState(DcpTransportAdapter adapter, IEnumerable<object> fields,
                                                    IFileTransferTransactions lowerLayerFileTransfers,
                                                    IDcpCommandBuilder commandBuilder, ILogger logger,
                                                    int sessionId)
            {
                // Copies the fields, so later changes to the caller's sequence do not reach the
                // binary body.
                _fields = new List<object>(fields);
                _adapter = adapter;
                _readAdapter = adapter;
                _lowerLayerFileTransfers = lowerLayerFileTransfers;
                _commandBuilder = commandBuilder;
                _logger = logger;
                _sessionId = sessionId;
            }

            void ITransactionListener<Outcome>.OnCompleted(TransactionResult<Outcome> value)
            {
                _adapter.Outcome = value.Outcome;
                // A write that did not succeed completes the task with that outcome and no
                // follow-up read. Response and ResultText keep their earlier values.
                if (_adapter.Outcome != Outcome.Succeeded)
                {
                    _adapter._taskCompletionSource.SetResult(_adapter);
                    return;
                }

                var dcpPrefix = _lowerLayerFileTransfers.DcpPrefix;
                var maxPathLength = _lowerLayerFileTransfers.MaxPathLength;

                // The reply is fetched with a read command for the same session and an empty path.
                var command = _commandBuilder.GetFileReadCommand(_sessionId, "");
                var fields = command.Fields.ToArray();

                var commandText = new StringBuilder(0, maxPathLength);
                commandText.Append(dcpPrefix);
                _commandBuilder.TextFormatter.AppendFormat(fields, commandText);
                _commandBuilder.TextFormatter.AppendDelimiter(commandText);
                // Swapping the adapter's state hands the exchange to a read state, whose
                // completion sets Response and finishes the task.
                _readAdapter._state = new DcpTransportReadState(_readAdapter, _lowerLayerFileTransfers, _commandBuilder, _logger);
                _readAdapter._state.Send(commandText.ToString());
            }

            void ITransactionListener<Outcome>.OnProgressUpdate(TransactionProgress value)
            {
                // Progress during the write resets Outcome to Unknown, so the write counts as not
                // yet succeeded.
                _adapter.Outcome = Outcome.Unknown;
            }

            public void Send(string commandText)
            {
                _logger.Debug("DCP Sending {0} via file write.", commandText);
                var bytes = new List<byte>();
                // Every field, including those already in the text, is encoded into the binary
                // body, followed by the binary delimiter.
                _commandBuilder.BinaryFormatter.AppendFormat(_fields, bytes);
                _commandBuilder.BinaryFormatter.AppendDelimiter(bytes);
                var file = new FileInMemory(bytes.ToArray(), "Write");
                // The command text serves as the destination path of the uploaded file.
                _lowerLayerFileTransfers.SendFile(file, commandText, this, ConnectionLostTolerance.Fail);

                _adapter.Outcome = Outcome.Unknown;
            }
        }
    }
}
