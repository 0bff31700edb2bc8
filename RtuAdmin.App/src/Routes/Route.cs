/*
 * Wraps one row of the network-list table as a route. Its columns (address, port, target, system,
 * retries, timeout and others) are exposed as typed properties, and the DNP authentication
 * settings are kept as named parameters through the Device base. Column getters map DBNull to null
 * or 0, except RouteType, which maps it to PermitTcp. Column setters write only when the new value
 * differs from what the getter reports. RouteType combines a two-bit Type with the PermitTcp and
 * PermitUdp flag bits, and PermitTcp is forced on both when reading and when writing. AddRoute
 * creates and attaches a new row, then Fill copies every setting from a RouteParams or another
 * Route.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RtuAdmin.App.Components;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Routes
{
    public class Route : Device
    {
        /// <summary>
        /// Flag bits that sit above the two type bits. RouteType always reports PermitTcp as set.
        /// PermitUdp is tested when RouteList writes the type of a DNP route.
        /// </summary>
        public const int PermitTcp = 0x40;
        public const int PermitUdp = 0x80;

        public enum Type
        {
            Unknown = 0,
            Direct = 1,
            Indirect = 2
        }
        /// <summary>
        /// Extracts the Type value from RouteType, e.g. 0x41 &amp; 3 = 1, which is Direct.
        /// </summary>
        public const int TypeMask = 3;

        /// <summary>
        /// A route counts as DNP when this id appears in SelectedProtocols.
        /// </summary>
        private const int DnpProtocolId = 8;

        /// <summary>
        /// Used by the static AddRoute, which has no instance logger to pass on.
        /// </summary>
        private static readonly ILogger StaticLogger;
        static Route()
        {
            StaticLogger = ZenmezoLogger.GetRootLogger("Route");
        }

        /// <summary>
        /// The row is the route's backing store, NetworkListID is its key column, and both tables
        /// come from the project's database.
        /// </summary>
        public Route(ToolboxProject project, DataRow row, ILogger logger) : base(project.Database.TblNetworkList, project.Database.TblNetworkListParam, row, logger)
        {
            Project = project;
            IdName = "NetworkListID";
            ParentIdName = null;
            NumberName = null;
            NameName = null;
        }

        /// <summary>
        /// For callers that hold only the tables, as AddRoute does; Project stays null.
        /// </summary>
        public Route(DataTable networkList, DataTable networkListParam, DataRow row, ILogger logger) : base(networkList, networkListParam, row, logger)
        {
            Project = null;
            IdName = "NetworkListID";
            ParentIdName = null;
            NumberName = null;
            NameName = null;
        }

        public virtual string Address {
            get
            {
                object val = DeviceRow["Address"];
                // DataRow returns DBNull for an empty column, and that is mapped to null here.
                if (val.GetType() == typeof(DBNull))
                {
                    return null;
                }
                return (string)val;
            }
            set
            {
                // The comparison avoids writing to the row when the value is unchanged.
                if (Address != value)
                {
                    DeviceRow["Address"] = value;
                }
            }
        }

        public int Cost
        {
            get
            {
                object val = DeviceRow["Cost"];
                if (val.GetType() == typeof(DBNull))
                {
                    return 0;
                }
                return (int)val;
            }
            // The setter is private, so outside this class the cost is read-only; Fill assigns it.
            private set
            {
                if (Cost != value)
                {
                    DeviceRow["Cost"] = value;
                }
            }
        }

        /// <summary>
        /// 0, 1
        /// </summary>
        public bool DnpAuthenticationEnabled
        {
            get
            {
                // Stored as an int parameter. Only 1 counts as enabled, so any other stored value
                // reads as false.
                var enabled = GetIntParam("DnpAuthenticationEnabled", 0);
                return enabled == 1;
            }
            private set { SetIntParam("DnpAuthenticationEnabled", value ? 1 : 0); }
        }

        public string DnpAuthenticationKey
        {
            get
            {
                string key = GetParam("DnpAuthenticationKey");
                // With no stored parameter, a fixed default key text is returned, so this getter
                // never yields null.
                if (key == null)
                {
                    key = "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00";
                }
                return key;
            }
            private set { SetParam("DnpAuthenticationKey", value); }
        }

        /// <summary>
        /// 30
        /// </summary>
        public int DnpAuthenticationKeyTimeout
        {
            get { return GetIntParam("DnpAuthenticationKeyTimeout", 30); }
            set { SetIntParam("DnpAuthenticationKeyTimeout", value); }
        }

        /// <summary>
        /// 2
        /// </summary>
        public int DnpAuthenticationResponseTimeout
        {
            get { return GetIntParam("DnpAuthenticationResponseTimeout", 2); }
            set { SetIntParam("DnpAuthenticationResponseTimeout", value); }
        }

        public string Port
        {
            get
            {
                object val = DeviceRow["Port"];
                if (val.GetType() == typeof(DBNull))
                {
                    return null;
                }
                return (string)val;
            }
            set
            {
                if (Port != value)
                {
                    DeviceRow["Port"] = value;
                }
            }
        }

        /// <summary>
        /// RouteList.GetRoutesFor compares this value with the requested processor id.
        /// </summary>
        public int ProcessorId
        {
            get
            {
                object value = DeviceRow["ProcessorId"];
                if (value.GetType() == typeof(DBNull))
                {
                    return 0;
                }
                return (int)value;
            }
            set
            {
                if (ProcessorId != value)
                {
                    DeviceRow["ProcessorId"] = value;
                }
            }
        }

        public string ProtocolStr
        {
            get
            {
                object value = DeviceRow["Protocol"];
                if (value.GetType() == typeof(DBNull))
                {
                    return null;
                }
                return (string)value;
            }
            set
            {
                if (ProtocolStr != value)
                {
                    DeviceRow["Protocol"] = value;
                }
            }
        }

        /// <summary>
        /// Parses ProtocolStr into ids and drops id 29, so "8,29,3" gives [8, 3]. The string is
        /// parsed again on every access.
        /// </summary>
        public virtual int[] SelectedProtocols => GetProtocols(ProtocolStr).Where(x => x != 29).ToArray();

        public int RtuId
        {
            get
            {
                var rtuId = DeviceRow["RTUID"];
                if (rtuId.GetType() == typeof(DBNull))
                {
                    return 0;
                }
                return (int)rtuId;
            }
            set
            {
                if (RtuId != value)
                {
                    DeviceRow["RTUID"] = value;
                }
            }
        }

        public int Retries
        {
            get
            {
                // DNP routes report zero retries whatever the column holds, and RouteList writes
                // this value into the retries line.
                if (Array.IndexOf(SelectedProtocols, DnpProtocolId) >= 0)
                {
                    return 0;
                }
                object value = DeviceRow["Retries"];
                if (value.GetType() == typeof(DBNull))
                {
                    return 0;
                }
                return (int)value;
            }
            set
            {
                if (Retries != value)
                {
                    DeviceRow["Retries"] = value;
                }
            }
        }

        public int RouteType
        {
            get
            {
                object value = DeviceRow["RouteType"];
                // PermitTcp is ORed in on every read, so a stored 0x01 reads as 0x41 and DBNull
                // reads as 0x40, whose type bits are Unknown.
                return value.GetType() == typeof(DBNull) ? PermitTcp : ((int) value | PermitTcp);
            }
            set
            {
                // The comparison uses the ORed getter value, and the write ORs PermitTcp again, so
                // the stored flag is set even if the caller clears it.
                if (RouteType != value)
                {
                    DeviceRow["RouteType"] = (value | PermitTcp);
                }
            }
        }

        public int System
        {
            get
            {
                var sysId = DeviceRow["System"];
                if (sysId.GetType() == typeof(DBNull))
                {
                    return 0;
                }
                return (int)sysId;
            }
            set
            {
                if (System != value)
                {
                    DeviceRow["System"] = value;
                }
            }
        }

        public virtual int Target
        {
            get
            {
                var target = DeviceRow["Target"];
                if (target.GetType() == typeof(DBNull))
                {
                    return 0;
                }
                return (int)target;
            }
            set
            {
                if (Target != value)
                {
                    DeviceRow["Target"] = value;
                }
            }
        }

        public int Timeout
        {
            get
            {
                var value = DeviceRow["Timeout"];
                if (value.GetType() == typeof(DBNull))
                {
                    return 0;
                }
                return (int)value;
            }
            set
            {
                if (Timeout != value)
                {
                    DeviceRow["Timeout"] = value;
                }
            }
        }

        public override void UpdateModel()
        {
        }

        /// <summary>
        /// The row is added to the table before Fill runs, so the setters write into a row that
        /// already belongs to networkList.
        /// </summary>
        public static Route AddRoute(DataTable networkList, DataTable networkListParam, RouteParams param)
        {
            var row = networkList.NewRow();
            networkList.Rows.Add(row);
            var route = new Route(networkList, networkListParam, row, StaticLogger);
            route.Fill(param);
            return route;
        }

        public void Fill(RouteParams route)
        {
            // A null source leaves the route unchanged. Cost and the DNP authentication enable
            // flag and key have private setters, so this is where they are assigned. RouteType
            // goes through its setter and gains PermitTcp.
            if (route != null)
            {
                RtuId = route.RTUID;
                Target = route.Target;
                System = route.System;
                RouteType = route.RouteType;
                Port = route.Port == null ? null : (string)route.Port.Clone();
                Retries = route.Retries;
                Timeout = route.Timeout;
                ProtocolStr = route.ProtocolStr == null ? null : (string)route.ProtocolStr.Clone();
                Address = route.Address == null ? null : (string)route.Address.Clone();
                Cost = route.Cost;
                ProcessorId = route.ProcessorId;
                DnpAuthenticationEnabled = route.DnpAuthenticationEnabled;
                DnpAuthenticationKey = route.DnpAuthenticationKey == null ? null : (string)route.DnpAuthenticationKey.Clone();
                DnpAuthenticationKeyTimeout = route.DnpAuthenticationKeyTimeout;
                DnpAuthenticationResponseTimeout = route.DnpAuthenticationResponseTimeout;
            }
        }

        /// <summary>
        /// Copies the same settings from another Route through its getters, so a DNP source yields
        /// Retries 0 and a RouteType with PermitTcp set.
        /// </summary>
        public void Fill(Route route)
        {
            if (route != null)
            {
                RtuId = route.RtuId;
                Target = route.Target;
                System = route.System;
                RouteType = route.RouteType;
                Port = route.Port == null ? null : (string)route.Port.Clone();
                Retries = route.Retries;
                Timeout = route.Timeout;
                ProtocolStr = route.ProtocolStr == null ? null : (string)route.ProtocolStr.Clone();
                Address = route.Address == null ? null : (string)route.Address.Clone();
                Cost = route.Cost;
                ProcessorId = route.ProcessorId;
                DnpAuthenticationEnabled = route.DnpAuthenticationEnabled;
                DnpAuthenticationKey = route.DnpAuthenticationKey == null ? null : (string)route.DnpAuthenticationKey.Clone();
                DnpAuthenticationKeyTimeout = route.DnpAuthenticationKeyTimeout;
                DnpAuthenticationResponseTimeout = route.DnpAuthenticationResponseTimeout;
            }
        }

        /// <summary>
        /// Splits on commas and converts each token with Convert.ToInt32, which accepts surrounding
        /// spaces. Tokens that fail to convert, including empty ones, are skipped. For example, "8,
        /// 3,,x" gives [8, 3], and null gives an empty array.
        /// </summary>
        public static int[] GetProtocols(string protocolStr)
        {
            List<int> ids = new List<int>();
            if (protocolStr != null)
            {
                while (protocolStr.Length != 0)
                {
                    string value;
                    var index = protocolStr.IndexOf(",");
                    // The last token empties the string, which ends the loop. A trailing comma
                    // leaves an empty remainder and ends it the same way.
                    if (index == -1)
                    {
                        value = protocolStr;
                        protocolStr = "";
                    }
                    else
                    {
                        value = protocolStr.Substring(0, index);
                        protocolStr = protocolStr.Substring(index + 1);
                    }
                    try
                    {
                        ids.Add(global::System.Convert.ToInt32(value));
                    }
                    catch
                    {
                    }
                }
            }
            return ids.ToArray();
        }

        protected override void OnParamSet(string paramName, object value)
        {
        }
    }
}
