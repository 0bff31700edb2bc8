  /*
   * Sends each queued KF message as a UDP broadcast on two fixed ports and collects replies from
   * any number of RTUs. OpenPort binds one broadcast-enabled socket per port to the local address,
   * works out the subnet broadcast address and starts CommThread. CommThread takes the message
   * queued by the base class's SendMessage under the shared lock and sends it on every socket. It
   * then keeps listening until two seconds pass without a datagram, raising KFRxMessage for each
   * accepted reply. Callers poll IsProcessing to learn when a message is done, and ClosePort stops
   * the thread and closes the sockets.
   */
  using System;
  using System.Net;
  using System.Net.Sockets;
  using System.Threading;
  using Zalnemex.Protocols.Kf.Kingfisher.Udp;
  using Zalnemex.Utilities;
  using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
  using KFFuncCodes = Zalnemex.Protocols.Kf.KFPackets.KFFuncCodes;

  public class KfBroadcastComm : KfComm
  {
    private const long BroadcastWait = 5000;

    /// <summary>
    /// Index i of every per-port array below belongs to PortNums[i]. The same number is used both
    /// for the local bind and for the remote broadcast end point.
    /// </summary>
    private static readonly int[] PortNums = new[] { 4058, 473 };

    private readonly string _ipAddress;
    private readonly ILogger _logger;
    private readonly string _subnetMask = "255.255.255.0";

    private bool _commThreadAlive;
    private EndPoint[] _localEndPoints;
    private EndPoint[] _remoteEndPoints;
    private IPEndPoint[] _remoteIpEndPoints;
    private Socket[] _sockets;

    /// <summary>
    /// CommThread sets this to true when it picks up a message. It stays true until a later pass of
    /// the loop finds nothing pending.
    /// </summary>
    public bool IsProcessing = false;

    private int NumberOfPorts
    {
      get { return PortNums.Length; }
    }

    /// <summary>
    /// The base gets zero for retries, repeat rate, target and via RTU, so the pause after each
    /// broadcast in CommThread falls back to 10 ms.
    /// </summary>
    public KfBroadcastComm(string localIpAddress, string subnetMask, int timeout, int systemID, int initRTU, ILogger logger)
      : base(timeout, 0, 0, systemID, initRTU, 0, 0, logger)
    {
      _ipAddress = localIpAddress;
      _subnetMask = subnetMask;
      _logger = ZenmezoLogger.GetRootLogger("App.Comms.Broadcast"); 
    }

    /// <summary>
    /// Clearing _commThreadAlive and joining waits for CommThread to finish its current cycle,
    /// which may include a listening window of two seconds or more. Any failure is swallowed and
    /// the result is always true.
    /// </summary>
    public override bool ClosePort()
    {
      try
      {
        if (_commThread != null)
        {
          _commThreadAlive = false;
          _commThread.Join();
          _commThread = null;
        }
        if (_sockets != null)
        {
          for (int i = 0; i < NumberOfPorts; i++)
          {
            if (_sockets[i] != null)
            {
              _sockets[i].Close();
            }
          } 
        }
        _sockets = null;
        _localEndPoints = null;
        _commInitialized = false;
      }
      catch
      {
        // can't do anything if this fails ...
      }
      return true;
    }

    private IPEndPoint GetLocalIPEndPoint(int portIndex)
    {
      if ((_localEndPoints == null) || (_localEndPoints[portIndex] == null))
      {
        return null;
      }

      return _localEndPoints[portIndex] as IPEndPoint;
    }

    public override bool OpenPort()
    {
      try
      {
        UdpManager.CloseAll();

        // A little pause to let the port release.
        Thread.Sleep(500);

        IPAddress localAddress = IPAddress.Parse(_ipAddress);
        uint ipNumber = IpUtils.IPAddressToNumber(_ipAddress);
        uint subnetNumber = IpUtils.IPAddressToNumber(_subnetMask);
        uint mask = ~subnetNumber;
        uint broadcastAddress = (ipNumber & subnetNumber) | mask;

        // The swap reverses the byte order before the number reaches the IPAddress(long)
        // constructor, which reads its lowest byte as the first octet.
        broadcastAddress = Endian.Swap(broadcastAddress);
        
        IPAddress ipBroadcast = new IPAddress((long)broadcastAddress);
        _localEndPoints = new EndPoint[NumberOfPorts];
        _sockets = new Socket[NumberOfPorts];
        _remoteEndPoints = new EndPoint[NumberOfPorts];
        _remoteIpEndPoints = new IPEndPoint[NumberOfPorts];

        for (int portIndex = 0; portIndex < NumberOfPorts; portIndex++)
        {
          _remoteIpEndPoints[portIndex] = new IPEndPoint(ipBroadcast, PortNums[portIndex]);
          _remoteEndPoints[portIndex] = _remoteIpEndPoints[portIndex];
          _localEndPoints[portIndex] = new IPEndPoint(localAddress, PortNums[portIndex]);

          _sockets[portIndex] = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
          {
            EnableBroadcast = true
          };

          _sockets[portIndex].Bind(_localEndPoints[portIndex]);
          // ReceiveTimeout takes the timeout given to the constructor, in milliseconds.
          _sockets[portIndex].ReceiveTimeout = _timeout;
        }
        
        _commThreadAlive = true;
        _commThread = new Thread(CommThread) { Name = "KfBroadcastComm.CommThread" };
        _commThread.Start();

        _commInitialized = true;
      }
      catch
      {
        // On any failure the thread is aborted if it had already started, and the method returns
        // false.
        if (_commThread != null)
        {
          _commThread.Abort();
          _commThread = null;
        }
        _commInitialized = false;
      }
      return _commInitialized;
    }

    private void CommThread()
    {
      try
      {
        _logger.Debug("Starting");

        while (_commThreadAlive)
        {
          KFFuncCodes funcCode = KFFuncCodes.NoCommands;


          var msgNumber = 0;
          byte[] data = null;
          // This is the same lock that SendMessage and ProcessMessage take in KfComm, so the
          // function code, number and data are read together.
          lock (this)
          {
            if (HasMessageToProcess)
            {
              //set up the data to be processed
              //(but make a copy - otherwise we can read the wrong stuff if we're not quick enough)
              IsProcessing = true;
              funcCode = _msgToProcess.FuncCode;
              msgNumber = _msgToProcess.MsgNumber;
              data = _msgToProcess.MsgData;
            }
            else
            {
              IsProcessing = false;
            }
          }

          if (IsProcessing)
          {
            // The frame is built from the copied fields plus the routing ids, and the CRC is
            // appended afterwards.
            var txBuf = KfUtil.ComposeKfMessage(data, _systemID, _targetRTU, _initRTU, _viaRTU, msgNumber, funcCode);
            KfUtil.AppendCRC(txBuf);

            var responseBuffer = new byte[256];
            bool success = true;

            // Counters for this cycle: [0] send succeeded, [1] send failed, [2] reply with a known
            // function code passed on, [3] reply with an unknown function code.
            var txrxStat = new int[4];
            try
            {
              //don't bother Connecting
              //send using the socket
              for (int portIndex = 0; portIndex < NumberOfPorts; portIndex ++)
              {
                _sockets[portIndex].SendTo(txBuf, _remoteEndPoints[portIndex]);
              }

              // The address of the first bound socket is used to recognise the host's own
              // broadcast when it is received back.
              var hostLocalIPEndPoint = GetLocalIPEndPoint(0);
              var localAddress = hostLocalIPEndPoint.Address;
              var swListening = new System.Diagnostics.Stopwatch();
              swListening.Start();
              var noData = TimeSpan.FromSeconds(2);

              // Each datagram restarts the stopwatch, so listening ends only after two seconds of
              // silence on both sockets. The sockets are polled every 100 ms.
              do
              {
                for (int portIndex = 0; portIndex < NumberOfPorts; portIndex++)
                {
                  if (ReadFromSocket(portIndex, responseBuffer, msgNumber, localAddress, txrxStat))
                  {
                    swListening.Reset();
                    swListening.Start();
                  }
                }
                Thread.Sleep(100);
              } while (swListening.Elapsed < noData);
            }
            catch (Exception ex)
            {
              System.Diagnostics.Debug.WriteLine(ex.Message);
              success = false; // wasn't able to send the packet, socket is probably closed ...
            }

            if (success)
            {
              txrxStat[0]++;
            }
            else
            {
              txrxStat[1]++;
            }

            PCStatistics.TxRxStat = txrxStat;
            lock (this)
            {
              // Clearing the pending message lets SendMessage queue the next one. This happens
              // whether or not any reply arrived.
              _msgToProcess = null;
            }

            // Pause between broadcasts. With the zero repeat rate passed by the constructor, it is
            // 10 ms.
            Thread.Sleep((_repeatRate == 0) ? 10 : _repeatRate);
          }
          else
          {
            Thread.Sleep(10);
          }
        }
      }
      catch (ThreadAbortException e)
      {
        // Reached when OpenPort aborts the thread after a failure.
        System.Diagnostics.Debug.WriteLine(e.Message);
      }
      _logger.Debug("Finished");
      _commThread = null;
    }

    /// <summary>
    /// Reads at most one datagram without blocking, because ReceiveFrom is only called when
    /// Available reports data. Returns true if any bytes arrived, even when the reply is then
    /// ignored.
    /// </summary>
    private bool ReadFromSocket(int portIndex, byte[] responseBuffer, int msgNumber, IPAddress localAddress, int[] txrxStat)
    {
      bool hasReceivedSomething = false;
      bool socketHasData = _sockets[portIndex].Available > 0;
      if (socketHasData)
      {
        // ReceiveFrom replaces remoteDevice with the sender's address.
        EndPoint remoteDevice = new IPEndPoint(_remoteIpEndPoints[portIndex].Address, PortNums[portIndex]);
        int bytesReceived = _sockets[portIndex].ReceiveFrom(responseBuffer, ref remoteDevice);
        if (bytesReceived > 0)
        {
          hasReceivedSomething = true;
          // Replies go through the same checks as a point-to-point reply, including the match
          // against the broadcast's message number.
          KFRxEventArgs args = FillInRxEventArgs(true, msgNumber, responseBuffer, bytesReceived);
          args.Address = ((IPEndPoint)remoteDevice).Address;
          _logger.Trace("Received from address {0}.", args.Address);
          var addressBytes = args.Address.GetAddressBytes();
          // A reply is accepted only when the sender is not this host and its last octet is below
          // 255, which drops the broadcast address itself.
          if (!args.Address.Equals(localAddress) && addressBytes[3] < 255)
          {
            if (args.FuncCode != KFFuncCodes.NoCommands)
            {
              // ignore our local computer transmission (which don't know will always get a transmission ...
              // likewise with "valid addresses by convention", which none respond to ...
              OnKFRxMessage(args);
              txrxStat[2]++;
            }
            else
            {
              txrxStat[3]++;
            }
          }
          else
          {
            System.Diagnostics.Debug.WriteLine("Reply from self! Stop it! " +
                                               args.Address);
          }
        }
      }
      return hasReceivedSomething;
    }

  }

}
