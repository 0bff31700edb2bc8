/*
 * Reads and writes connection settings as named entries in a parameter DataTable through the
 * DBParams helpers, with each getter supplying a default value as its last argument. Every
 * property goes straight to the table on each get and set, so there is no cached state and changes
 * appear at once to anything else using the same table. The static InitKFProtocol overloads build
 * this wrapper over a project's parameter table, copy its values into a KFInitParams, and hand
 * that to KfInitialiser.InitKF. GetShortDescription turns the current connection type into a short
 * display string.
 */
using System.Data;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Utilities;
using ModemSettings = Zalnemex.Utilities.ModemSettings;

namespace RtuAdmin.App
{
    public class ConnectionSetupParams : IConnectionSetupParams
    {
        /// <summary>
        /// The only state; every property reads or writes it on each call, so two wrappers over the
        /// same table always see the same values.
        /// </summary>
        private readonly DataTable _table;

        public ConnectionSetupParams(DataTable table)
        {
            _table = table;
        }

        public bool AlwaysUseKingfisher
        {
            // The setter stores the text from bool.ToString and GetBool reads it back; the getter
            // gives false when nothing usable is stored.
            get { return DBParams.GetBool(_table, "alwaysusekf", 0, false); }
            set { DBParams.Set(_table, "alwaysusekf", 0, value.ToString()); }
        }

        public int Bps
        {
            get { return DBParams.GetInt(_table, "connect_bps", 0, 57600); }
            set { DBParams.Set(_table, "connect_bps", 0, value.ToString()); }
        }

        public string Com
        {
            get { return DBParams.Get(_table, "connect_com", 0, "COM1"); }
            set { DBParams.Set(_table, "connect_com", 0, value); }
        }

        public ConnectionSetupType ConnectionType
        {
            get
            {
                // Stored as the enum's integer value and cast back without a range check, so any
                // stored integer becomes a ConnectionSetupType value; the default is 3.
                int connType = DBParams.GetInt(_table, "connect_type", 0, 3);
                return (ConnectionSetupType) connType;
            }
            set { DBParams.Set(_table, "connect_type", 0, ((int) value).ToString()); }
        }

        public string IpAddress
        {
            get { return DBParams.Get(_table, "connect_ipaddress", 0, "192.168.0.1"); }
            set { DBParams.Set(_table, "connect_ipaddress", 0, value); }
        }

        public ModemSettings Modem
        {
            get
            {
                // Each read builds a new ModemSettings from the table, so changing the returned
                // object stores nothing until it is assigned back through the setter.
                var ret = new ModemSettings();
                ret.Enabled = DBParams.GetBool(_table, "modem_enabled", 0, false);
                // Read without a default; a null result becomes an empty string so callers such as
                // GetShortDescription can concatenate it safely.
                ret.PhoneNumber = DBParams.Get(_table, "modem_phonenumber", 0);
                if (ret.PhoneNumber == null)
                    ret.PhoneNumber = "";
                ret.Speed = DBParams.GetInt(_table, "modem_speed", 0, 57600);
                ret.Port = DBParams.Get(_table, "modem_port", 0, "COM1");
                ret.DataBits = DBParams.GetInt(_table, "modem_databits", 0, 8);
                // Parity, stop bits and flow control are stored by their integer enum values, with
                // defaults of None, One and None.
                ret.ParityValue = (System.IO.Ports.Parity) DBParams.GetInt(_table, "modem_parity", 0, (int) System.IO.Ports.Parity.None);
                ret.StopBitsValue = (System.IO.Ports.StopBits) DBParams.GetInt(_table, "modem_stopbits", 0, (int) System.IO.Ports.StopBits.One);
                ret.FlowControl = (System.IO.Ports.Handshake) DBParams.GetInt(_table, "modem_flowcontrol", 0, (int) System.IO.Ports.Handshake.None);
                ret.InitString = DBParams.Get(_table, "modem_initstring", 0);
                // A missing init string falls back to "ATZ".
                if (ret.InitString == null)
                    ret.InitString = "ATZ";
                ret.ConnectAttempts = DBParams.GetInt(_table, "modem_connectattempt", 0, 1);
                ret.WaitSeconds = DBParams.GetInt(_table, "modem_waitseconds", 0, 10);
                return ret;
            }
            set
            {
                // Assigning null is ignored and leaves every stored modem entry unchanged.
                if (value != null)
                {
                    DBParams.Set(_table, "modem_enabled", 0, value.Enabled.ToString());
                    DBParams.Set(_table, "modem_phonenumber", 0, value.PhoneNumber);
                    DBParams.Set(_table, "modem_speed", 0, value.Speed.ToString());
                    DBParams.Set(_table, "modem_port", 0, value.Port);
                    DBParams.Set(_table, "modem_databits", 0, value.DataBits.ToString());
                    DBParams.Set(_table, "modem_parity", 0, ((int) value.ParityValue).ToString());
                    DBParams.Set(_table, "modem_stopbits", 0, ((int) value.StopBitsValue).ToString());
                    DBParams.Set(_table, "modem_flowcontrol", 0, ((int) value.FlowControl).ToString());
                    DBParams.Set(_table, "modem_initstring", 0, value.InitString);
                    DBParams.Set(_table, "modem_connectattempt", 0, value.ConnectAttempts.ToString());
                    DBParams.Set(_table, "modem_waitseconds", 0, value.WaitSeconds.ToString());
                }
            }
        }

        public int NetworkAddress
        {
            // Defaults to 65535 when nothing is stored.
            get { return DBParams.GetInt(_table, "connect_netaddress", 0, 65535); }
            set { DBParams.Set(_table, "connect_netaddress", 0, value.ToString()); }
        }

        public int RepeatRate
        {
            get { return DBParams.GetInt(_table, "repeat_rate", 0, 0); }
            set { DBParams.Set(_table, "repeat_rate", 0, value.ToString()); }
        }

        public int Retries
        {
            get { return DBParams.GetInt(_table, "connect_retries", 0, 3); }
            set { DBParams.Set(_table, "connect_retries", 0, value.ToString()); }
        }

        public int Timeout
        {
            get { return DBParams.GetInt(_table, "connect_timeout", 0, 1000); }
            set { DBParams.Set(_table, "connect_timeout", 0, value.ToString()); }
        }

        public int Via
        {
            get { return DBParams.GetInt(_table, "connect_via", 0, 0); }
            set { DBParams.Set(_table, "connect_via", 0, value.ToString()); }
        }

        public static KfInitialiser InitKFProtocol(ToolboxProject tbprj, Rtu rtu, int processorId, int rtuNumber, ILogger logger, bool connect = true)
        {
            // Wraps the project's parameter table, so the connection settings are project-wide,
            // while the port data is looked up for this RTU and processor.
            var paramsTable = new ConnectionSetupParams(tbprj.Database.TblProjectParam);
            var portData = tbprj.Ports.GetDefaultPortData(rtu, processorId);
            return InitKFProtocol(paramsTable, portData, rtu.SysID, rtuNumber, logger, connect);
        }

        /// <summary>
        /// Init with corresponding connection type
        /// </summary>
        public static KfInitialiser InitKFProtocol(ToolboxProject tbprj, Rtu rtu, int processorId, ILogger logger, bool connect = true)
        {
            // Number is nullable, and Value throws InvalidOperationException when the RTU has no
            // number.
            return InitKFProtocol(tbprj, rtu, processorId, rtu.Number.Value, logger, connect);
        }

        private static KfInitialiser InitKFProtocol(ConnectionSetupParams parameters, IPortData portData, int systemId, int targetRTUNumber, ILogger logger, bool connect = true)
        {
            var kfInitParams = new KFInitParams();
            kfInitParams.ComPort = parameters.Com;
            kfInitParams.ConnType = parameters.ConnectionType;
            kfInitParams.RepeatRate = parameters.RepeatRate;
            kfInitParams.InitRTU = parameters.NetworkAddress;
            kfInitParams.ViaRTU = parameters.Via;
            kfInitParams.Bps = parameters.Bps;
            kfInitParams.AlwaysUseKingfisher = parameters.AlwaysUseKingfisher;
            kfInitParams.SystemID = systemId;
            kfInitParams.TargetRTU = targetRTUNumber;
            // For Ethernet with port data, the address, timeout and retries come from the RTU's
            // default port, and the cast expects that port's config to be a PortConfigEthernet.
            if (parameters.ConnectionType == ConnectionSetupType.Ethernet && portData != null)
            {
                kfInitParams.IpAddress = ((RtuAdmin.App.Ports.PortConfigEthernet) portData.PortConfig).IPAddress;
                kfInitParams.Timeout = portData.Timeout;
                kfInitParams.Retries = portData.Retries;
            }
            else
            {
                // Every other case, including Ethernet without port data, uses the project-wide
                // stored address, timeout and retries.
                kfInitParams.IpAddress = parameters.IpAddress;
                kfInitParams.Timeout = parameters.Timeout;
                kfInitParams.Retries = parameters.Retries;
            }
            if (parameters.Modem != null)
            {
                kfInitParams.ModemEnabled = parameters.Modem.Enabled;
                kfInitParams.Modem = parameters.Modem;
            }
            // The connect flag is passed through, so callers can get an initialiser without
            // opening a connection.
            var kf = KfInitialiser.InitKF(kfInitParams, logger, connect);
            return kf;
        }

        public string GetShortDescription(IRtu r)
        {
            string retval = "";
            // With default settings, Modem gives "COM1, 57600, " because the phone number is
            // empty, and SerialPort gives "COM1, 57600"; any type without a case returns an empty
            // string.
            switch (ConnectionType)
            {
                case ConnectionSetupType.Modem:
                {
                    retval = Com + ", " + Bps + ", " + Modem.PhoneNumber;
                }
                    break;
                case ConnectionSetupType.SerialPort:
                {
                    retval = Com + ", " + Bps;
                }
                    break;
                case ConnectionSetupType.Ethernet:
                {
                    if (r != null)
                    {
                        // The RTU's debug IP for its processor is used here instead of the stored
                        // IpAddress; with a null RTU the result stays empty.
                        retval = r.GetDebugIpAddress(r.ProcessorId);
                    }
                }
                    break;
                case ConnectionSetupType.TcpIp:
                {
                    retval = IpAddress;
                }
                    break;
            }
            return retval;
        }
    }
}
