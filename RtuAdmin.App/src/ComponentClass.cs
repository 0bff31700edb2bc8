// ReSharper disable once CheckNamespace
namespace RtuAdmin.App
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Data;
    using Framework.ModelLayer;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Framework;

    #endregion

    /// <summary>
    /// Summary description for ComponentClass.
    /// </summary>
    public class ComponentClass : IComponentClass
    {
        /// <summary>
        /// ComponentType codes of the G30 modules that carry their own ISaGRAF folder.
        /// </summary>
        public enum Types
        {
            /// <summary>
            /// Both members take their values from RTUModuleType, so a cast between Types and
            /// RTUModuleType keeps the same number.
            /// </summary>
            G306Code = RTUModuleType.G30DNP_Cp,
            G307Code = RTUModuleType.G30Host
        }

        #region Fields

        private readonly ILogger _logger;
        /// <summary>
        /// The component table is searched by its ComponentType column. Methods here also read the
        /// Description, Name, PortTypes and EthProtocolTypes columns.
        /// </summary>
        private readonly DataTable _dtCompClass;

        #endregion

        #region Constructors and destructor

        public ComponentClass(DataTable dtCompClass, ILogger logger)
        {
            _dtCompClass = dtCompClass;
            _logger = logger;
        }

        #endregion

        /// <summary>
        /// Returns null when no row matches compType. Otherwise it returns the Description text
        /// without leading or trailing spaces.
        /// </summary>
        public string GetCompDesc(RTUModuleType compType)
        {
            string s = null;
            DataRow cdr = GetCompRow(compType);
            if (cdr != null)
            {
                s = Convert.ToString(cdr["Description"]).Trim();
            }
            return s;
        }

        /// <summary>
        /// PortTypes holds integers separated by commas. For example, "3,5" gives port types 3 and
        /// 5 in that order. With no row, the list comes back empty.
        /// </summary>
        public List<RTUPortType> GetCompPortTypesList(RTUModuleType compType)
        {
            DataRow rw = GetCompRow(compType);

            var pts = new List<RTUPortType>();

            if (rw != null)
            {
                string s = Convert.ToString(rw["PortTypes"]);

                // Each pass takes the text before the first comma and keeps the rest. The last
                // piece, with no comma, empties s, and that ends the loop. An empty or DBNull
                // cell, which Convert.ToString turns into "", gives no entries.
                while (!s.Equals(""))
                {
                    RTUPortType p;

                    int i = s.IndexOf(',');
                    if (i != -1)
                    {
                        p = (RTUPortType)Convert.ToInt32(s.Substring(0, i));
                        s = s.Substring(i + 1);
                    }
                    else
                    {
                        p = (RTUPortType)Convert.ToInt32(s);
                        s = "";
                    }
                    pts.Add(p);
                }
            }
            return pts;
        }

        /// <summary>
        /// For compType 7 the filter reads "ComponentType = 7". If several rows match, only the
        /// first one Select returns is used. If none match, the result is null.
        /// </summary>
        public DataRow GetCompRow(RTUModuleType compType)
        {
            string s = "ComponentType = " + (int)compType;
            DataRow[] dr = _dtCompClass.Select(s);
            if (dr.Length > 0)
            {
                return dr[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// GetComponentEthProtocolTypes returns null only when no row exists, which gives an empty
        /// list. A value such as "1,2" gives two protocols.
        /// </summary>
        public List<RtuProtocolType> GetComponentEthProtocolTypesList(RTUModuleType compType)
        {
            var protocols = new List<RtuProtocolType>();
            string components = GetComponentEthProtocolTypes(compType);
            if (components != null)
            {
                string[] ptypes = components.Split(',');
                foreach (string protocol in ptypes)
                {
                    protocols.Add((RtuProtocolType)int.Parse(protocol));
                }
            }

            return protocols;
        }

        public LinkedList<DataRow> GetDisplayableRows(RtuTypes rtuType)
        {
            // OnSite component types are below 100 and field types are 100 or above. RtuType uses
            // the same boundary.
            string query = rtuType == RtuTypes.OnSite ? "ComponentType < 100" : "ComponentType >= 100";
            DataRow[] rows = _dtCompClass.Select(query);
            int[] moduleTypes = ToolboxApplication.Brand.DisplayableModules(rtuType);

            var displayableRows = new LinkedList<DataRow>();
            foreach (DataRow row in rows)
            {
                int moduleType = (int)ModuleType(row);
                // A null list from the brand means no filtering, so every row in the range is
                // kept. Rows stay in the order Select returns them.
                if (moduleTypes == null || Array.IndexOf(moduleTypes, moduleType) >= 0)
                {
                    displayableRows.AddLast(row);
                }
            }
            return displayableRows;
        }

        /// <summary>
        /// A non-empty brand name comes first. Otherwise the table's Name is used, and the added
        /// space is trimmed off again. With no brand name and no row, the brand's null or empty
        /// value is returned.
        /// </summary>
        public string GetLongName(RTUModuleType compType)
        {
            string s = ToolboxApplication.Brand.GetModuleLongName(compType);
            if (!String.IsNullOrEmpty(s))
            {
                return s.Trim();
            }
            DataRow cdr = GetCompRow(compType);
            if (cdr != null)
            {
                s = Convert.ToString(cdr["Name"]) + " ";
            }
            return s == null ? null : s.Trim();
        }

        public string GetName(RTUModuleType compType)
        {
            string s = ToolboxApplication.Brand.GetModuleName(compType);
            if (!String.IsNullOrEmpty(s))
            {
                return s.Trim();
            }
            DataRow cdr = GetCompRow(compType);
            if (cdr != null)
            {
                s = Convert.ToString(cdr["Name"]);
            }
            return s == null ? null : s.Trim();
        }

        private string GetComponentEthProtocolTypes(RTUModuleType compType)
        {
            string s = null;
            DataRow rw = GetCompRow(compType);

            if (rw != null)
            {
                s = Convert.ToString(rw["EthProtocolTypes"]);
            }

            // The raw column text is logged before it is parsed.
            _logger.Debug("Protocols for {0} are {1}.", compType, s);

            return s;
        }

        public static RTUModuleType ComponentType(DataRow row)
        {
            // This is an unboxing cast, so the cell must hold a value of the enum's underlying
            // type. A cell with any other numeric type throws.
            return (RTUModuleType)row["ComponentType"];
        }

        public static string Description(DataRow row)
        {
            // Unlike GetCompDesc, this casts directly, so a DBNull Description throws instead of
            // giving an empty string.
            return ((string)row["Description"]).Trim();
        }

        public static string LongName(DataRow row)
        {
            string s = ToolboxApplication.Brand.GetModuleLongName(ComponentType(row));
            // It falls back to Name only when the brand returns null. An empty brand string is
            // trimmed and returned, which differs from GetLongName.
            if (s == null)
            {
                s = (string)row["Name"];
            }
            return s.Trim();
        }

        public static RTUModuleType ModuleType(DataRow row)
        {
            RTUModuleType mt = ComponentType(row);
            return mt;
        }

        public static RtuTypes RtuType(DataRow row)
        {
            var componentType = (int)ComponentType(row);
            // The boundary of 100 matches the filter in GetDisplayableRows.
            return componentType >= 100 ? RtuTypes.Field : RtuTypes.OnSite;
        }
    }
}
