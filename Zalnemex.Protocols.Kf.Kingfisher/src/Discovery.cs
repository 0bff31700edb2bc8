/*
 * Finds RTUs by broadcasting a status request from each local network address in turn, on a
 * background thread. GetStatus(int) starts that thread unless one is already running. The thread
 * raises GettingChanged, runs one broadcast round per local address through KfInitialiser, and
 * raises GettingChanged again when done. Each status response is passed on through
 * StatusReceivedEvent. Close sets a flag that ends the current wait and skips the remaining
 * addresses; the thread clears that flag afterwards.
 */
using System;
using System.Net;
using System.Threading;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
  public class Discovery
  {
    private readonly ILogger _logger;

    private bool _closeNow;
    private Thread _statusThread;
    private int _systemId;

    #region IEvents

    public event EventHandler GettingChanged;

    public event EventHandler<KFStatusEventArgs> StatusReceivedEvent;

    #endregion IEvents

    public Discovery(ILogger logger)
    {
      _logger = logger;
    }

    /// <summary>
    /// True from the moment the thread is created until the thread sets _statusThread to null after
    /// its last address.
    /// </summary>
    public bool IsGetting
    {
      get { return _statusThread != null; }
    }

    public void Close()
    {
      _closeNow = true;
    }
    
    public void GetStatus(int systemId)
    {
      // The id is stored even when a round is already running. The thread reads _systemId at each
      // address, so later addresses use the new id.
      _systemId = systemId;
      if (!IsGetting)
      {
        _statusThread = new Thread(GetStatusThread) { Name = "Discover.GetStatusThread"};
        _statusThread.Start();
      }
    }

    private void GetStatus(IPAddress local, IPAddress subnetMask, int systemId)
    {
      try
      {
        // The same 2.5 s is passed to the comm as its timeout in milliseconds and also limits the
        // wait loop below.
        var timeoutSpan = TimeSpan.FromSeconds(2.5);
        var initParams = new KFInitParams();

        // These are the fallback address and mask used when the interface supplies none.
        string localAddress = "192.168.0.1";
        if (local != null)
        {
          localAddress = local.ToString();
        }
        initParams.IpAddress = localAddress;

        string subnetMaskString = "255.255.255.0";
        if (subnetMask != null)
        {
          subnetMaskString = subnetMask.ToString();
        }
        initParams.SubnetMask = subnetMaskString;
        initParams.Timeout = (int) timeoutSpan.TotalMilliseconds;
        
        initParams.SystemID = systemId;
        initParams.InitRTU = 0xFFFF; // broadcast
        initParams.TargetRTU = 0; // all RTUs on the broadcasting network

        var initor = new KfInitialiser(initParams, _logger);

        if (initor.InitKFBroadcast())
        {
          var stopwatch = new System.Diagnostics.Stopwatch();

          try
          {
            initor.KFProt.KFReqRTUStatusResponse += KFProtKFReqRTUStatusResponse;

            initor.KFProt.ReqRTUStatusDiscovery();

            stopwatch.Start();
            // Polls every 20 ms until the broadcast comm reports no message in progress, the 2.5 s
            // limit passes, or Close is called.
            do
            {
              Thread.Sleep(20);

              bool commIsProcessing = ((KfBroadcastComm)initor.Comm).IsProcessing;
              if (stopwatch.Elapsed > timeoutSpan)
              {
                // Setting _closeNow on timeout is what ends this loop. It is reset after the
                // round, so the next local address still runs.
                _closeNow = true;
              }

              if (!commIsProcessing || _closeNow)
              {
                break;
              }
            } while (true);
          }
          finally
          {
            // In finally, so the protocol is told that discovery ended and the port is closed even
            // if the request throws.
            initor.KFProt.OnDiscoveryCompleted();

            stopwatch.Stop();
          
            initor.ClosePort();
          }
          _closeNow = false;
          _logger.Debug("Discovery completed from '{0}.", local.ToString());
        }
      }
      catch (Exception e)
      {
        _logger.ErrorException("Exception thrown while reading discovered RTU status.", e);
      }
    }

    private void GetStatusThread()
    {
      try
      {
        EventHandler handler = GettingChanged;
        if (handler != null)
        {
          handler.Invoke(this, EventArgs.Empty);
        }

        IPAddressCluster[] ipAddresses = IpUtils.GetLocalIpAddresses();

        foreach (IPAddressCluster localIpAddress in ipAddresses)
        {
          if (!_closeNow)
          {
            GetStatus(localIpAddress.Address, localIpAddress.SubnetMask, _systemId);
          }
        }

        // Both are reset before the second GettingChanged, so its handlers already see IsGetting
        // as false.
        _closeNow = false;
        _statusThread = null;

        handler = GettingChanged;
        if (handler != null)
        {
          handler.Invoke(this, EventArgs.Empty);
        }
      }
      catch (Exception e)
      {
        _logger.ErrorException("Exception thrown while reading discovered RTU status (thread).", e);
      }
    }

    private void KFProtKFReqRTUStatusResponse(object sender, KFStatusEventArgs e)
    {
      _logger.Debug("Received response to discovery.");
      // The lock stops StatusReceivedEvent handlers from running at the same time for this
      // instance.
      lock (this)
      {
        try
        {
          EventHandler<KFStatusEventArgs> handler = StatusReceivedEvent;
          if (handler != null)
          {
            handler.Invoke(sender, e);
          }
        }
        catch (Exception ex)
        {
          _logger.ErrorException("Exception while reading RTU status response.", ex);
          System.Windows.Forms.MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
        }
      }
    }
  }
}
