/*
 * Downloads a file from an RTU chunk by chunk and hands the joined bytes to a finish callback.
 * Request sends the start request with the RTU path; each reply then reaches ProcessReply, which
 * takes the file id from the start acknowledgement, stores every non-empty data chunk and asks for
 * the next sequence number until an empty chunk ends the transfer. Progress, errors and
 * cancellation are reported through SetState, while the busy flag, cancel flag, file id and RTU
 * path from BaseSendReqFile carry state between these calls. CreateLocalFile is a standalone
 * helper that writes bytes to a local path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    public class KfReqFile : BaseSendReqFile
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Received chunks in arrival order; cleared by each new Request and joined by
        /// RequestComplete.
        /// </summary>
        private readonly LinkedList<byte[]> _chunks = new LinkedList<byte[]>();
        /// <summary>
        /// Running byte count used only for the progress text; reset when the start acknowledgement
        /// arrives.
        /// </summary>
        private uint _bytesGotten;
        private RequestFinishedDelegate _finishDelegate;

        /// <summary>
        /// Registers itself as the protocol's file-request handler, so kf must not be null.
        /// </summary>
        public KfReqFile(KfProtocol kf, ILogger logger)
        {
            _logger = logger;
            _kf = kf;
            _kf.RequestFileManager = this;
        }

        /// <summary>
        /// Replaces any existing file at pcPath, creating the parent folder when needed; returns
        /// false for null arguments, a parent folder that still does not exist, or any exception,
        /// which goes only to debug output.
        /// </summary>
        public static bool CreateLocalFile(string pcPath, byte[] b)
        {
            if ((pcPath != null) && (b != null))
            {
                try
                {
                    if (File.Exists(pcPath))
                    {
                        File.Delete(pcPath);
                    }

                    var parent = FileUtil.GetParent(pcPath);
                    if (!System.IO.Directory.Exists(parent))
                    {
                        Directory.CreateDirectory(parent);
                    }

                    if (Directory.Exists(parent))
                    {
                        var writer = File.Create(pcPath);
                        writer.Write(b, 0, b.Length);
                        writer.Close();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    Debug.WriteLine(ex.StackTrace);
                    return false;
                }
            }
            return false;
        }

        public void ProcessReply(KFRxEventArgs ex)
        {
            var bytes = ex.Data;
            ushort seqNum = 0;
            // Cancellation is checked before handling the reply, so a cancelled transfer stops
            // without sending another request.
            CheckCanceller();
            KFResult result = KFResult.TIMEOUT;
            if (_cancel)
            {
                SetState(100, ProgressState.CANCELED, "Canceled");
                _isBusy = false;
            }
            else
            {
                // A reply that is not on time counts as TIMEOUT whatever its function code.
                if (ex.Result != RxResult.OnTime)
                {
                    result = KFResult.TIMEOUT;
                }
                else
                {
                    switch (ex.FuncCode)
                    {
                        case KFFuncCodes.FC_ZENBERO_ACK_REQ_FILE_START:
                            {
                                var args = new AckReqFileStartArgs();
                                if (args.HasEnoughBytes(bytes))
                                {
                                    _kf.RxArgsIntoResponseArgs(args, ex);
                                    args.FromBytes(bytes);
                                    _fileId = args.FileId;
                                    // A start acknowledgement restarts the count, so the first
                                    // data request asks for sequence number 0.
                                    seqNum = 0;
                                    _bytesGotten = 0;
                                    result = KFResult.OK;
                                }
                                else
                                {
                                    result = KFResult.ERROR;
                                }
                            }
                            break;
                        case KFFuncCodes.FC_ZENBERO_ACK_REQ_FILE_DATA:
                            {
                                var args = new AckReqFileDataArgs();
                                if (args.HasEnoughBytes(bytes))
                                {
                                    _kf.RxArgsIntoResponseArgs(args, ex);
                                    args.FromBytes(bytes);
                                    _fileId = args.FileId;
                                    // An empty chunk marks the end of the file; otherwise the next
                                    // request asks for the following sequence number, e.g. chunk 4
                                    // leads to a request for 5, and because of the ushort cast
                                    // 65535 is followed by 0.
                                    if (args.NumBytes > 0)
                                    {
                                        _chunks.AddLast(args.Chunk);
                                        seqNum = (ushort) (args.SequenceNumber + 1);
                                        _bytesGotten += args.NumBytes;
                                        result = KFResult.OK;
                                    }
                                    else
                                    {
                                        result = KFResult.FINISHED;
                                    }
                                }
                                else
                                {
                                    result = KFResult.ERROR;
                                }
                            }
                            break;
                        case KFFuncCodes.FC_NULL:
                            result = KFResult.UNKNOWN;
                            break;
                        case KFFuncCodes.FC_ZENBERO_REQ_FILE_FILE_NOT_FOUND:
                            result = KFResult.NOT_FOUND;
                            break;
                        default:
                            result = KFResult.UNKNOWN;
                            break;
                    }
                }
                // The result decides the next step: OK asks for another chunk, FINISHED assembles
                // the file, and every other result ends the transfer with an error state.
                switch (result)
                {
                    case KFResult.OK:
                        {
                            string amt;
                            // Below 8 KB the count is shown in bytes, above it in whole kilobytes
                            // rounded down, e.g. 10000 bytes shows as 9 KB.
                            if (_bytesGotten < 8*1024)
                            {
                                amt = _bytesGotten + " bytes";
                            }
                            else
                            {
                                var kb = _bytesGotten/1024;
                                amt = kb + " KB";
                            }
                            SetState(100, ProgressState.OKAY, "Retrieved: " + amt);
                            // _isBusy follows the result of RequestChunk, so a failed send ends
                            // the transfer.
                            _isBusy = RequestChunk(_fileId, seqNum);
                            break;
                        }
                    // If assembling the file or the finish callback throws, the exception is
                    // logged and shown as an error state instead of propagating.
                    case KFResult.FINISHED:
                        try
                        {
                            RequestComplete();
                            SetState(100, ProgressState.FINISHED, "Finished");
                        }
                        catch (Exception e)
                        {
                            _logger.ErrorException("Exception while processing KF_FINISHED", e);
                            SetState(100, ProgressState.ERROR, "Error writing file: " + e.Message);
                        }
                        _isBusy = false;
                        break;
                    case KFResult.NOT_FOUND:
                        SetState(100, ProgressState.ERROR, "File not found on RTU: " + _rtuPath);
                        _isBusy = false;
                        break;
                    case KFResult.TIMEOUT:
                        // Only a real receive timeout is reported as a lost connection; other
                        // results that were not on time show the raw result values.
                        if (ex.Result == RxResult.TIMEOUT)
                        {
                            SetState(100, ProgressState.ERROR, "Timeout. Connection lost.");
                            _isBusy = false;
                        }
                        else
                        {
                            SetState(100, ProgressState.ERROR, "Error: " + result + "/" + ex.Result);
                            _isBusy = false;
                        }
                        break;
                    default:
                        SetState(100, ProgressState.ERROR, "Error: " + result + "/" + ex.Result);
                        _isBusy = false;
                        break;
                }
                // Cancellation is checked again after the step and overrides whatever state was
                // just reported.
                CheckCanceller();
                if (_cancel)
                {
                    SetState(100, ProgressState.CANCELED, "Canceled");
                    _isBusy = false;
                }
            }
        }

        /// <summary>
        /// Clears the cancel flag, then starts a transfer only when not busy and the link is
        /// initialised; returns false when it cannot start or the send fails or throws.
        /// </summary>
        public bool Request(string rtuPath)
        {
            _cancel = false;
            if (!_isBusy && _kf != null && _kf.Comm.Initialized)
            {
                _isBusy = true;
                _rtuPath = rtuPath;
                // Chunks from any earlier transfer are discarded before the new one begins.
                _chunks.Clear();
                try
                {
                    var m = new ReqFileStartArgs {FilePath = _rtuPath};
                    var b = m.ToBytes();

                    var sentMsgInfo = new SentMsgInfo()
                    {
                        FuncCode = KFFuncCodes.FC_ZENBERO_REQ_FILE_START
                    };

                    if (_kf.Comm.SendMessage(KFFuncCodes.FC_ZENBERO_REQ_FILE_START, b))
                    {
                        // Sent-message info is recorded only after a successful send.
                        _kf.SentMessageInfo = sentMsgInfo;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    Debug.WriteLine(ex.StackTrace);
                }
            }
            _isBusy = false;
            return false;
        }

        public void SetFinishDelegate(RequestFinishedDelegate finisher)
        {
            _finishDelegate = finisher;
        }

        /// <summary>
        /// Asks for one chunk of the given file and returns whether it was sent; when cancelled, no
        /// longer busy, uninitialised or failing, it clears the busy flag and marks the state
        /// cancelled if cancellation was the reason.
        /// </summary>
        private bool RequestChunk(uint fileId, ushort sequenceNumber)
        {
            CheckCanceller();
            if (!_cancel && _isBusy && _kf != null && _kf.Comm.Initialized)
            {
                try
                {
                    var m = new ReqFileDataArgs {SequenceNumber = sequenceNumber, FileId = fileId};
                    var b = m.ToBytes();

                    var sentMsgInfo = new SentMsgInfo()
                    {
                        FuncCode = KFFuncCodes.FC_ZENBERO_REQ_FILE_DATA 
                    };

                    if (_kf.Comm.SendMessage(KFFuncCodes.FC_ZENBERO_REQ_FILE_DATA, b))
                    {
                        _kf.SentMessageInfo = sentMsgInfo;
                        return true;
                    }
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Exception while requesting chunk.", e);
                }
            }
            if (_cancel)
            {
                SetState(100, ProgressState.CANCELED, "Canceled");
            }
            _isBusy = false;
            return false;
        }

        /// <summary>
        /// Joins the chunks in order into one array sized by a first pass over their lengths, then
        /// gives it to the finish callback if one is set; chunks of 512, 512 and 100 bytes give a
        /// 1124-byte array.
        /// </summary>
        private void RequestComplete()
        {
            if (_chunks.Count > 0)
            {
                try
                {
                    uint tally = 0;
                    foreach (var chunk in _chunks)
                    {
                        tally += (uint)chunk.Length;
                    }

                    var msg = new byte[tally];
                    int pos = 0;
                    foreach (var chunk in _chunks)
                    {
                        Array.Copy(chunk, 0, msg, pos, chunk.Length);
                        pos += chunk.Length;
                    }

                    if(_finishDelegate != null){
                        _finishDelegate(msg);
                    }
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Exception while completing request.", e);
                    // Rethrown so ProcessReply can report the failure as an error state.
                    throw;
                }
            }
            else
            {
                // With no chunks the callback is skipped, so an empty download never reaches it.
                _logger.Warn("KF request finished call-back not called as no bytes read.");
            }
        }

        /// <summary>
        /// Receives the whole downloaded file as a single array.
        /// </summary>
        public delegate void RequestFinishedDelegate(byte[] b);
    }
}
