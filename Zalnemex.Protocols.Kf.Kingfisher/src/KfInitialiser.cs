/*
 * Builds a link to a device from the settings in p and wraps it in a KfProtocol. Connect chooses
 * the link from ConnType: both SerialKF4 kinds go through InitKFUDP, which picks UDP or TCP by
 * ViaRTU, and both SerialKF5 kinds get a modem or a plain serial link. Each init method creates
 * the comm object, opens its port, and creates the protocol and sets _kfInitialized only if that
 * open succeeds. Connected combines those results, and UninitKF tears them down by disposing the
 * protocol and closing the port.
 */
using Zalnemex.Protocols.Kf.Kingfisher.Modems;
using Zalnemex.Protocols.Kf.Kingfisher.Tcp;
using Zalnemex.Protocols.Kf.Kingfisher.Udp;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
    public class KfInitialiser
    {
        private readonly ILogger _logger;

        private KfComm _kfComm;
        /// <summary>
        /// Set only after a successful OpenPort and cleared by UninitKF; it decides whether
        /// UninitKF disposes _kfProtocol.
        /// </summary>
        private bool _kfInitialized;
        private KfProtocol _kfProtocol;

        /// <summary>
        /// Connect and the init methods read this when they run, so changes made after construction
        /// apply to the next Connect.
        /// </summary>
        public KFInitParams p;

        public KfInitialiser(KFInitParams initParams, ILogger logger)
        {
            p = initParams;
            _logger = logger.GetChild("KfInitialiser");
            _kfInitialized = false;
        }

        public KfComm Comm
        {
            get { return _kfComm; }
        }

        public bool Connected
        {
            get
            {
                // All three must hold; after a failed OpenPort _kfComm is still assigned but the
                // flag stays false, so this reports false.
                return (_kfComm != null) && _kfComm.Initialized && _kfInitialized;
            }
        }

        public bool KFInitialized
        {
            get { return _kfInitialized; }
        }

        public KfProtocol KFProt
        {
            get { return _kfProtocol; }
        }

        public void Close()
        {
            UninitKF();
        }

        public void ClosePort()
        {
            // Only closes the port; the protocol object and the initialized flag are left as they
            // are.
            if (Connected) _kfComm.ClosePort();
        }

        public bool Connect()
        {
            _logger.Debug("Connecting.");
            // The init methods' return values are discarded; the result is whatever Connected
            // reports after the switch.
            switch (p.ConnType)
            {
                case ConnectionSetupType.SerialKF4:
                case ConnectionSetupType.SerialKF4Modem:
                    InitKFUDP();
                    break;

                case ConnectionSetupType.SerialKF5:
                case ConnectionSetupType.SerialKF5Modem:
                    // For both SerialKF5 kinds, the modem link is used only when ModemEnabled is
                    // set and a modem is supplied; otherwise the serial link is used, even for
                    // SerialKF5Modem.
                    if (p.ModemEnabled && p.Modem != null) {
                        InitKFModem();
                    }
                    else {
                        InitKFSerial();
                    }
                    break;

                default:
                    _logger.Error("ConnectionSetupType '{0}' not supported", p.ConnType);
                    break;
            }
            if (Connected) _logger.Debug("Connected");
            else _logger.Debug("Not connected");
            return Connected;
        }

        /// <summary>
        /// Initializer
        /// </summary>
        /// <param name="p">Init params</param>
        /// <param name="connect">Connect port if true. If false Connect required</param>
        public static KfInitialiser InitKF(
            KFInitParams p,
            ILogger logger,
            bool connect = true)
        {
            // With connect false, Comm and KFProt stay null until the caller calls Connect.
            var rv = new KfInitialiser(p, logger);
            if (connect) rv.Connect();
            return rv;
        }

        /// <summary>
        /// Not reached from Connect, so callers invoke it directly; it takes an IP address and
        /// subnet mask but no target or via RTU.
        /// </summary>
        public bool InitKFBroadcast()
        {
            _kfComm = new KfBroadcastComm(p.IpAddress, p.SubnetMask,
                                          p.Timeout, p.SystemID,
                                          p.InitRTU,
                                          _logger);
            if (_kfComm.OpenPort())
            {
                _kfProtocol = new KfProtocol(_kfComm, _logger);
                _kfInitialized = true;
                return true;
            }
            return false;
        }

        public void UninitKF()
        {
            // The flag is cleared before Dispose, so a repeated call skips the dispose, while the
            // port is still closed on every call where a comm exists, including one whose open
            // failed.
            if (_kfInitialized)
            {
                _kfInitialized = false;
                _kfProtocol.Dispose();
            }
            if (_kfComm != null)
            {
                _kfComm.ClosePort();
            }
        }

        private bool InitKFModem()
        {
            // Takes the same arguments as the serial link plus p.Modem.
            _kfComm = new KfModemComm(
                p.ComPort, p.Bps,
                p.Timeout, p.Retries, p.RepeatRate,
                p.Modem, p.SystemID,
                p.InitRTU, p.TargetRTU, p.ViaRTU,
                _logger);
            if (_kfComm.OpenPort())
            {
                _kfProtocol = new KfProtocol(_kfComm, _logger);
                _kfInitialized = true;
                return true;
            }
            return false;
        }

        private bool InitKFSerial()
        {
            _kfComm = new KfSerialComm(
                p.ComPort, p.Bps,
                p.Timeout, p.Retries, p.RepeatRate,
                p.SystemID,
                p.InitRTU, p.TargetRTU, p.ViaRTU,
                _logger);
            if (_kfComm.OpenPort())
            {
                _kfProtocol = new KfProtocol(_kfComm, _logger);
                _kfInitialized = true;
                return true;
            }
            return false;
        }

        private bool InitKFUDP()
        {
            _logger.Debug(
                "Initialising UDP: '" + p.IpAddress + "', " + p.Retries + ", "
                + p.Timeout + ", " + p.RepeatRate
                + ", " + p.SystemID + ", " + p.InitRTU + ", " + p.TargetRTU
                + ", " + p.ViaRTU);
            // ViaRTU 0, or ViaRTU equal to TargetRTU (both 5, say), means the target is addressed
            // directly and UDP is used; ViaRTU 3 with TargetRTU 5 gives TCP.
            if (p.ViaRTU == 0 || p.ViaRTU == p.TargetRTU)
            {
                _kfComm = new Udp.UdpConnection(p.IpAddress,
                                            p.Timeout,
                                            p.Retries,
                                            p.RepeatRate,
                                            p.SystemID,
                                            p.InitRTU,
                                            p.TargetRTU,
                                            p.ViaRTU,
                                            _logger);
            }
            else
            {
                _kfComm = new Tcp.TcpConnection(p.IpAddress,
                                            p.Timeout,
                                            p.Retries,
                                            p.RepeatRate,
                                            p.SystemID,
                                            p.InitRTU,
                                            p.TargetRTU,
                                            p.ViaRTU,
                                            _logger);
            }

            _logger.Trace("Opening port");
            // If opening fails, _kfComm keeps the unopened connection and the flag and protocol
            // are left unchanged.
            if (_kfComm.OpenPort())
            {
                _kfProtocol = new KfProtocol(_kfComm, _logger);
                _kfInitialized = true;
                return true;
            }

            return false;
        }
    }
}
