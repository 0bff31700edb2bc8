using System;
using System.Collections.Generic;
using System.IO.Ports;

using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Protocols.Kf.Kingfisher.Packets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    /// <summary>
    /// Uploads one file, or a queue of source/destination pairs, to the unit. A start message opens
    /// the transfer, and each acknowledgement drives the next 220-byte chunk. The whole transfer is
    /// reply-driven: nothing loops here, and ProcessReply sends the next step.
    /// </summary>
    public class KfSendFile : BaseSendReqFile
    {
        // member variables
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the files still waiting after the current one, as Src/Dest pairs. It is set by the
        /// queue overload of Send and cleared by the single-file overload; the queue overload
        /// dequeues from the caller's own queue.
        /// </summary>
        private Queue<Pair<string, string>> _files;
        protected string _pcPath = null;
        protected string _pcName = null;

        #region constructor
        /// <summary>
        /// Registers itself as the protocol's send-file manager, so that acknowledgements are
        /// routed back to ProcessReply.
        /// </summary>
        public KfSendFile(KfProtocol kf, ILogger logger)
        {
            _logger = logger;
            _kf = kf;
            _kf.SendFileManager = this;
        }
        #endregion

        #region methods
        /// <summary>
        /// Handles one reply to a start or chunk message. It validates the reply, then either sends
        /// the next chunk, starts the next queued file, or ends the transfer with a final progress
        /// state. Every terminal path clears _isBusy.
        /// </summary>
        public void ProcessReply(KFRxEventArgs ex)
        {
            // check the canceller boolean and change the state if true
            CheckCanceller();

            // declare local variables
            AckSendDataToFileArgs ack = new AckSendDataToFileArgs();
            _kf.RxArgsIntoResponseArgs(ack, ex);
            byte[] reply = ex.Data;
            UInt16 sequenceNumber;
            bool sendOk;
            UInt32 offset;
            double totalbytes;
            UInt32 bytesToSend;
            byte[] chunk;

            // determine the result of the receive by first examining the communication result (good/bad)
            if (ack.CommResult == RxResult.Okay)
            {
                switch (ex.FuncCode)
                {
                    // next determine the expected return message function codes
                    case KFFuncCodes.AckSendDataToFileStart:
                    case KFFuncCodes.AckSendDataToFileExtended:
                        // The plain acknowledgement needs at least 4 bytes and the extended one at
                        // least 6. Both are checked before the args' own size check.
                        if ((reply.Length < 4 && ex.FuncCode == KFFuncCodes.AckSendDataToFileStart) ||
                            (reply.Length < 6 && ex.FuncCode == KFFuncCodes.AckSendDataToFileExtended))
                        {
                            ack.KFProtocolResult = KFResult.ErrorSize;
                        }
                        else if (!ack.HasEnoughBytes(reply))
                        {
                            ack.KFProtocolResult = KFResult.ErrorSize;
                        }
                        else
                        {
                            ack.FromBytes(reply);
                            ack.KFProtocolResult = KFResult.OK;
                        }

                        break;
                    // accept NAK's as a return for this message
                    case KFFuncCodes.NAK:
                        ack.KFProtocolResult = KFResult.ErrorNak;
                        break;
                    // must've received an incorrect message type
                    default:
                        ack.KFProtocolResult = KFResult.ErrorBadResponse;
                        break;
                }
            }
            else
            {
                // must've received a communication error of some sort
                ack.KFProtocolResult = KFResult.ErrorCommunications;
            }

            switch (ack.KFProtocolResult)
            {
                case KFResult.OK:
                    // The file id from the acknowledgement must go with every chunk of this file.
                    _fileId = ack.FileId;
                    // determine the next chunk to send
                    sequenceNumber = 0;
                    // A plain acknowledgement, which answers the start message, restarts at
                    // sequence 0. An extended acknowledgement echoes the last chunk's sequence, so
                    // the next chunk is that sequence plus 1.
                    if (ex.FuncCode == KFFuncCodes.AckSendDataToFileExtended)
                    {
                        sequenceNumber = (UInt16)(ack.SequenceNumber + 1);
                    }
                    // The chunk size is fixed at 220 bytes. For example, sequence 3 gives offset
                    // 660.
                    offset = sequenceNumber * CHUNKSIZE;

                    // update the percentage
                    totalbytes = (((double)offset) * 100) / _fileBytes.Length;
                    SetState(totalbytes, ProgressState.OKAY, "Sending " + _pcName);

                    // SEND THE NEXT CHUNK
                    // check to see if the chunk is out of range (this means that we are done)
                    if (offset < _fileBytes.Length)
                    {
                        // check if the canceller was closed
                        if (_cancel)
                        {
                            SetState(totalbytes, ProgressState.CANCELED, "Canceled");

                            _isBusy = false;
                            break;
                        }

                        bytesToSend = CHUNKSIZE;
                        // The sum is made in 32 bits before it is widened; it cannot wrap, as
                        // offset is below the file length.
                        // The last chunk is cut down to the bytes that remain; for a 1000-byte
                        // file, the chunk at offset 880 carries 120 bytes.
                        if ((UInt64)(offset + bytesToSend) > (UInt64)_fileBytes.Length)
                        {
                            bytesToSend = (uint)(_fileBytes.Length - offset);
                        }
                        chunk = new byte[bytesToSend];
                        Array.Copy(_fileBytes, offset, chunk, 0, bytesToSend);

                        sendOk = SendChunk(_fileId, sequenceNumber, chunk);

                        if (!sendOk)
                        {
                            SetState(totalbytes, ProgressState.ERROR, "Error sending block");

                            _isBusy = false;
                        }
                    }
                    else
                    {
                        // check for another file to send 
                        if (_files != null && _files.Count > 0)
                        {
                            // dequeue and send the next file
                            var file = _files.Dequeue();

                            if (System.IO.File.Exists(file.Src))
                            {
                                // _isBusy stays true only if the next file's start message went
                                // out. A missing file stops the whole queue.
                                _isBusy = SendOne(file.Src, file.Dest);
                            }
                            else
                            {
                                _isBusy = false;
                            }

                        }
                        else
                        {
                            _isBusy = false;
                        }

                        if (!_isBusy)
                        {
                            SetState(totalbytes, ProgressState.FINISHED, "Finished");
                        }
                    }

                    break;

                case KFResult.ErrorCommunications:
                    // Timeout and no-access communication results get their own messages. Any
                    // other failure shows the protocol result.
                    switch (ex.Result)
                    {
                        case RxResult.Timeout:
                            SetState(0, ProgressState.ERROR, "Timeout.  Connection lost.");
                            break;

                        case RxResult.NoAccess:
                            SetState(0, ProgressState.ERROR, "Error: Cannot write to " + _rtuPath);
                            break;

                        default:
                            SetState(0, ProgressState.ERROR, "Error: " + ack.KFProtocolResult);
                            break;
                    }

                    _isBusy = false;
                    break;

                default:
                    SetState(0, ProgressState.ERROR, "Error: " + ack.KFProtocolResult);

                    _isBusy = false;
                    break;
            } //End process ack
        }

        /// <summary>
        /// Sends a single file. It returns false if the file is missing or a transfer is already
        /// running, and otherwise returns whether the start message was sent.
        /// </summary>
        public bool Send(string sourcePath, string destPath)
        {
            // _cancel is reset before the busy check, so calling Send during a transfer clears a
            // pending cancel.
            _cancel = false;

            // Bail out if the file doesn't exist
            if (!System.IO.File.Exists(sourcePath))
            {
                _logger.Error("Attempt to a send file that does not exist on the disk.");
                return false;
            }

            // If this instance is already busy, exit immediately.
            if (!_isBusy)
            {
                // Send one file immediately
                _isBusy = true;
                _files = null;

                // Get the file size in bytes for use in progress calculations
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(sourcePath);
                // Lengths above uint range are truncated by this cast.
                _totalBytes = (uint)fileInfo.Length;

                return SendOne(sourcePath, destPath);
            }
            else
            {
                _logger.Warn("Unable to send file as sender is busy.");
                return false;
            }
        }

        /// <summary>
        /// Sends every queued file, one after another. The total size of all files is summed first
        /// for progress reporting. It returns false for a null or empty queue or while busy.
        /// </summary>
        public bool Send(Queue<Pair<string, string>> files)
        {
            _cancel = false;

            //not busy and input is not null
            if (!_isBusy && files != null && files.Count > 0)
            {
                // Send files from queue one after another

                // Get the total file size in bytes for use in progress calculations
                _totalBytes = 0;
                foreach (var file in files)
                {
                    string filePath = file.Src;
                    var fileInfo = new System.IO.FileInfo(filePath);
                    // FileInfo.Length throws if a file is missing, because this loop does not
                    // check whether files exist.
                    _totalBytes += (uint)fileInfo.Length;
                }

                _isBusy = true;

                // Send the first file in the queue _files
                _files = files;
                if (_files.Count > 0)
                {
                    var fileSend = _files.Dequeue();
                    return SendOne(fileSend.Src, fileSend.Dest);
                }

                return true; //Finished all files
            }
            return false; //was busy or nothing to send
        }

        /// <summary>
        /// Frames and sends one chunk as an extended message. Any failure clears _isBusy, and the
        /// caller then reports the error.
        /// </summary>
        private bool SendChunk(UInt32 fileId, UInt16 sequenceNumber, byte[] chunk)
        {
            // check the canceller boolean and change the state if true
            CheckCanceller();

            if (!_cancel && _isBusy && null != _kf && _kf.Comm.Initialized && null != chunk && chunk.Length > 0)
            {
                try
                {
                    var args = new SendDataToFileArgs();
                    args.SequenceNumber = sequenceNumber;
                    args.FileId = fileId;
                    args.Chunk = chunk;
                    // The length is stored in a single byte, which holds only because chunks never
                    // exceed 220 bytes.
                    args.NumBytes = (byte)(chunk.Length);
                    byte[] txBuffer = args.ToBytes();

                    //Create sent message info
                    var sentMessageInfo = new SentMsgInfo();
                    sentMessageInfo.FuncCode = KFFuncCodes.SendDataToFileExtended;

                    if (_kf.Comm.SendMessage(KFFuncCodes.SendDataToFileExtended, txBuffer))
                    {
                        // Sent info is recorded only after a successful send, so replies are
                        // matched to the message that actually went out.
                        _kf.SentMessageInfo = sentMessageInfo;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Exception while sending file fragment.", ex);
                }
            }

            _isBusy = false;
            return false;
        }

        /// <summary>
        /// Loads the whole file into memory and sends the start message carrying the destination
        /// path. An empty file is not sent and clears the busy state.
        /// </summary>
        private bool SendOne(string sourcePath, string destPath)
        {
            if (null != _kf && _kf.Comm.Initialized && System.IO.File.Exists(sourcePath))
            {
                _pcPath = sourcePath;
                _pcName = Zalnemex.Utilities.FileUtil.GetFilename(_pcPath);
                _rtuPath = destPath;

                //Read in file to send
                try
                {
                    _fileBytes = System.IO.File.ReadAllBytes(_pcPath);
                    if (_fileBytes != null && _fileBytes.Length > 0)
                    {
                        var args = new SendDataToFileStartArgs();
                        args.FilePath = _rtuPath;
                        byte[] bytes = args.ToBytes();

                        var sentMessageInfo = new SentMsgInfo();
                        sentMessageInfo.FuncCode = KFFuncCodes.SendDataToFileWithSubDir;

                        if (_kf.Comm.SendMessage(KFFuncCodes.SendDataToFileWithSubDir, bytes))
                        {
                            _kf.SentMessageInfo = sentMessageInfo;
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Exception while sending file.", ex);
                }
            }

            _isBusy = false;
            _pcPath = null;
            return false;
        }
        #endregion
    }//End of KfSendFile class
}
