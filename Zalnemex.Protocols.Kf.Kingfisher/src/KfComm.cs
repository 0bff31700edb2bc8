/*
 * Base for KF transports: holds the routing ids, a single pending outgoing message and the rules
 * for parsing a received frame. SendMessage queues one message at a time, with a message number
 * cycling from 1 to 15. A subclass's port thread builds the frame, using PrepareMessage or its own
 * code, sends it, and hands replies to ProcessMessage or ProcessUnpromptedMessage. Those parse the
 * reply through FillInRxEventArgs and raise KFRxMessage. ProcessMessage also clears the pending
 * message so the next one can be queued, and methods that set or clear _msgToProcess after
 * construction lock on the instance.
 */
using System;
using System.Threading;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
  public class KfComm
  {
    /// <summary>
    /// Byte offsets and lengths within the frame header. Several names share a value; for example,
    /// DataLengthOffset and DataLengthHigherOffset are both 11.
    /// </summary>
    public const int DataLengthHigherOffset = 11;
    public const int DataLengthLowerOffset = 12;
    public const int DataLengthOffset = 11;
    public const byte ExtendedFormatMask = 0x10;
    public const int ExtendedHeaderLength = 14;
    public const int HeaderLength = 12;
    public const int LengthHigherOffset = 13;
    public const int LengthLowerOffset = 2;
    public const int ModeAndExtendedFormatOffset = 10;
    public const int ModeOffset = 10;

    /// <summary>
    /// Static across all instances. Each new instance takes the current value as its KeyNumber, so
    /// instances get 0, 1, 2 and so on.
    /// </summary>
    private static int _commCounter;
    private readonly ILogger _logger;

    public int KeyNumber = 0;
    public int KfMessageNumber;
    public Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes MonitoringFuncCode = Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.NoCommands;

    protected Boolean _commInitialized;
    protected Thread _commThread = null;
    protected int _initRTU = 0;
    /// <summary>
    /// Stored as maxRetries + 1 by the constructor, so it counts total attempts: 2 retries gives 3.
    /// </summary>
    protected int _maxRetries;
    /// <summary>
    /// The one outgoing message awaiting handling. It is null when a new message may be queued.
    /// </summary>
    protected MessageToProcessData _msgToProcess = null;
    protected int _repeatRate;
    protected int _systemID = 0;
    protected int _targetRTU = 0;
    protected int _timeout;
    protected int _viaRTU = 0;

    protected KfComm(int timeout, int maxRetries, int repeatRate,
                     int systemID, int initRTU, int targetRTU,
                     int viaRTU, ILogger logger)
    {
      _systemID = systemID;
      _initRTU = initRTU;
      _targetRTU = targetRTU;
      _timeout = timeout;
      _maxRetries = maxRetries + 1;
      _repeatRate = repeatRate;
      _viaRTU = viaRTU;
      _logger = logger.GetChild("MainProtocol");
      // in a module message number is fixed in a stream of Rx data ...
      KfMessageNumber = 1;
      _msgToProcess = null;
      _commInitialized = false;

      KeyNumber = _commCounter;
      _commCounter++;
    }

    #region Event Handlers

    public event EventHandler<KFRxEventArgs> KFRxMessage;

    #endregion Event Handlers

    #region Properties

    public virtual string CannotConnectMessage
    {
      get { return "Cannot Connect to RTU"; }
    }

    public bool HasMessageToProcess
    {
      get { return _msgToProcess != null; }
    }

    public bool Initialized
    {
      get { return _commInitialized; }
    }

    /// <summary>
    /// Returns 0 when nothing is pending. Issued message numbers run from 1 to 15, so 0 never
    /// matches a real one.
    /// </summary>
    public int MessageNumber
    {
      get
      {
        int msgNumber = 0;
        if (HasMessageToProcess)
        {
          msgNumber = _msgToProcess.MsgNumber;
        }

        return msgNumber;
      }
    }

    public int TargetRtu
    {
      get { return _targetRTU; }
      set { _targetRTU = value; }
    }

    public int Timeout
    {
      get { return _timeout; }
      set { _timeout = value; }
    }

    #endregion Properties

    #region Methods

    public virtual bool ClosePort()
    {
      return false;
    }

    public virtual bool OpenPort()
    {
      return false;
    }

    /// <summary>
    /// Builds the outgoing frame with its CRC under the lock, or returns null when nothing is
    /// pending. The pending message stays in place for ProcessMessage to clear.
    /// </summary>
    protected byte[] PrepareMessage()
    {
      Byte[] ret = null;
      lock (this)
      {
        if (HasMessageToProcess)
        {
          Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes funcCode = _msgToProcess.FuncCode;
          int msgNumber = _msgToProcess.MsgNumber;
          byte[] data = _msgToProcess.MsgData;

          ret = KfUtil.ComposeKfMessage(data, _systemID, _targetRTU, _initRTU, _viaRTU, msgNumber, funcCode);
          KfUtil.AppendCRC(ret);
        }
      }
      return ret;
    }

    /// <summary>
    /// A reply rejected for a wrong message number, a bad CRC or an unknown one-byte code returns
    /// false and leaves the pending message queued, so a later valid reply can still complete it.
    /// Any other result, including Nak, clears the pending message and raises KFRxMessage.
    /// </summary>
    public bool ProcessMessage(bool success, int msgNumber, byte[] buffer, int numBytes)
    {
      KFRxEventArgs args = FillInRxEventArgs(success, msgNumber, buffer, numBytes);
      switch (args.Result)
      {
        case Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidMsgNumber:
        case Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidCrc:
        case Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidMessage:
          return false;
      }

      lock (this)
      {
        _msgToProcess = null;
      }

      OnKFRxMessage(args);
      return true;
    }

    /// <summary>
    /// Passing 0 as the expected number turns off the message-number check, and the pending message
    /// is left untouched.
    /// </summary>
    public bool ProcessUnpromptedMessage(byte[] buffer, int numBytes)
    {
      KFRxEventArgs args = FillInRxEventArgs(true, 0, buffer, numBytes);
      switch (args.Result)
      {
        case Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidMsgNumber:
        case Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidCrc:
        case Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidMessage:
          return false;
      }

      OnKFRxMessage(args);
      return true;
    }

    /// <summary>
    /// Returns false if the port is not initialised or a message is already pending. A message
    /// number is used up only when the message is actually queued.
    /// </summary>
    public virtual bool SendMessage(Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes funcCode, byte[] msgData)
    {
      _logger.LogBuffer(msgData).Trace("Sending KF command {0}", funcCode);
      var ret = false;
      if (_commInitialized)
      {
        lock (this)
        {
          if (!HasMessageToProcess)
          {
            //set up the data to be processed
            int msgNumber = GetMessageNumber();
            _msgToProcess = new MessageToProcessData(funcCode, msgNumber, msgData);
            ret = true;
          }
          else
          {
            ret = false;
          }
        }
      }
      else
      {
        _logger.Warn("Not Inited");
      }
      return ret;
    }

    /// <summary>
    /// Sorts a received buffer into a result. Full-length frames are checked for message number,
    /// then CRC, and stripped to their payload. A single byte is read as an ack or nack code.
    /// receivedResponse false gives InvalidLength, and other lengths leave Result unset here.
    /// </summary>
    protected virtual KFRxEventArgs FillInRxEventArgs(bool receivedResponse, int msgNumber, byte[] responseBuffer,
                                                      int bytesReceived)
    {
      var args = new KFRxEventArgs();
      bool hasExtendedHeader = true;

      if (receivedResponse)
      {
        //is it an error code?
        if (bytesReceived > 6)
        {
          // Byte 6 below 0x80 marks the extended header. At 6 bytes or fewer the flag stays true,
          // so the 12-byte minimum applies and the frame fails the length check.
          hasExtendedHeader = responseBuffer[6] < 0x80;
        }

        if ((hasExtendedHeader && bytesReceived >= 12) ||
          (!hasExtendedHeader && bytesReceived >= 9))
        {
          // The copy has exactly bytesReceived bytes, so CheckCRC and the payload lengths below
          // see only the received frame, not the rest of the caller's buffer.
          var tempBuf = new byte[bytesReceived];
          Array.Copy(responseBuffer, tempBuf, bytesReceived);

          //check message number
          int receivedMsgNumber = (tempBuf[5] & 0xF0) >> 4;
          // The number comes from the high nibble of byte 5, or from the low nibble if the high
          // one is zero: 0x30 gives 3 and 0x07 gives 7.
          if (receivedMsgNumber == 0)
          {
            receivedMsgNumber = tempBuf[5] & 0x0F;
          }
          // An expected msgNumber of 0 skips this check, which is how ProcessUnpromptedMessage
          // calls it.
          if (msgNumber > 0 && receivedMsgNumber != msgNumber)
          {
            args.Result = Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidMsgNumber;
            System.Diagnostics.Debug.WriteLine(
              "KF RX: invalid msgnum " + receivedMsgNumber + ", expected " + msgNumber);
          }
            // now check CRC...
          else if (!KfUtil.CheckCRC(tempBuf))
          {
            args.Result = Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidCrc;
            // On a CRC failure, Data is the caller's whole buffer, not trimmed to bytesReceived.
            args.Data = responseBuffer;
            System.Diagnostics.Debug.WriteLine("KF RX: invalid CRC");
          }
          else
          {
            byte[] bufPayload;
            if (hasExtendedHeader)
            {
              // Extended frame: the payload starts at offset 10 and leaves out the 2-byte CRC, so
              // a 16-byte frame gives 4 bytes at offsets 10 to 13.
              var dataLength = tempBuf.Length - 10 - 2;
              bufPayload = new byte[dataLength];
              Array.Copy(tempBuf, 10, bufPayload, 0, dataLength);
            }
            else
            {
              // Short frame: the payload starts at offset 7 and the last 2 bytes are left off, so
              // a 12-byte frame gives 3 bytes at offsets 7 to 9.
              bufPayload = new byte[tempBuf.Length - 9];
              Array.Copy(tempBuf, 7, bufPayload, 0, tempBuf.Length - 9);
            }

            args.Data = bufPayload;
            int funcCodeValue = tempBuf[6];
            // A byte value not named in KFFuncCodes becomes NoCommands, which KfBroadcastComm
            // counts as an unknown reply instead of passing it on.
            if (Enum.IsDefined(typeof (Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes), funcCodeValue))
            {
              args.FuncCode = (Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes) (tempBuf[6]);
            }
            else
            {
              // if not recognised function code, set the func code to NoCommand
              args.FuncCode = Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.NoCommands;
            }
            // Initiating RTU is low byte 3 plus, in the extended header, high byte 8, e.g. 0x05 and
            // 0x01 give 261. A short header has no high byte.
            args.InitiatingRtu = tempBuf[3] + (hasExtendedHeader ? tempBuf[8]*256 : 0);
            args.Result = Zalnemex.Protocols.Kf.KFPackets.RxResult.Success;
          }
        }
        else if (bytesReceived == 1)
        {
          // A lone byte is read as a function code. The four general ack and nack codes,
          // GeneralAck included, all give Nak.
          switch ((Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes) responseBuffer[0])
          {
            case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.GeneralAck:
            case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.GeneralNackNotSupported:
            case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.GeneralAckNotComplete:
            case Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes.GeneralNackNotComplete:
              args.Result = Zalnemex.Protocols.Kf.KFPackets.RxResult.Nak;
              break;
            default:
              args.Result = Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidMessage;
              break;
          }
        }
      }
      else
      {
        args.Result = Zalnemex.Protocols.Kf.KFPackets.RxResult.InvalidLength;
      }
      return args;
    }

    /// <summary>
    /// Returns the current number and then advances it, wrapping 15 back to 1, so 0 is never
    /// issued. SendMessage calls this while holding the lock.
    /// </summary>
    private int GetMessageNumber()
    {
      int messageNumber = KfMessageNumber;
      KfMessageNumber = KfMessageNumber == 15 ? 1 : KfMessageNumber + 1;
      return messageNumber;
    }

    protected virtual void OnKFRxMessage(KFRxEventArgs e)
    {
      // Copying the delegate to a local before the null check means a handler removed between the
      // check and the call cannot cause a null invocation.
      EventHandler<KFRxEventArgs> handler = KFRxMessage;
      if (handler != null) handler(this, e);
    }

    /// <summary>
    /// Publishes a new array on each call, with both send counters at 0 and one receive counter at
    /// 1. Each call therefore reports a single event, not a running total.
    /// </summary>
    protected void UpdateReceivedStats(Boolean receivedSuccess)
    {
      // now update the stats...
      int[] txrxStat = new int[4];
      txrxStat[0] = 0;
      txrxStat[1] = 0;

      if (receivedSuccess)
      {
        txrxStat[2]++;
      }
      else
      {
        txrxStat[3]++;
      }

      PCStatistics.TxRxStat = txrxStat;
    }

    /// <summary>
    /// Like UpdateReceivedStats but also sets one send counter: [0] sent, [1] send failed, [2]
    /// received, [3] not received.
    /// </summary>
    protected void UpdateStats(Boolean sentSuccess, Boolean receivedSuccess)
    {
      // now update the stats...
      int[] txrxStat = new int[4];

      if (sentSuccess)
      {
        txrxStat[0]++;
      }
      else
      {
        txrxStat[1]++;
      }

      if (receivedSuccess)
      {
        txrxStat[2]++;
      }
      else
      {
        txrxStat[3]++;
      }

      PCStatistics.TxRxStat = txrxStat;
    }

    #endregion Methods
  }

}
