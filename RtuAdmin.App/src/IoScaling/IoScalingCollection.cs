/*
 * Reads and writes analog scaling limits (min, max, units) for each channel. They are kept in the
 * project database's I/O scaling table, one row per component id and offset. GetIoScalingItems
 * turns a module's offsets into IoScalingItem objects and fills each one from its matching row, if
 * there is one. StoreIoScalingItems and the Set methods write values back, adding rows when
 * needed, while holding a lock on the project. GetConfigText writes the items out as min/max text
 * lines, and every lookup matches rows on component id and offset through GetRow.
 */
namespace RtuAdmin.App.IoScaling
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;

    using Isagraf;

    using RtuAdmin.App;
    using RtuAdmin.App.Modules;
    using RtuAdmin.App.Utilities;

    using global::Zalnemex.Utilities.Logging;

    public class IoScalingCollection
    {
        #region Private Constants

        /// <summary>
        /// Column names of the scaling table; GetRow also uses them to build its filter expression.
        /// </summary>
        private static string COMPONENTID = "ComponentId";

        private static string ENABLED = "Enabled";

        private static string MAXVALUE = "MaxValue";

        private static string MINVALUE = "MinValue";

        private static string OFFSET = "Offset";

        private static string UNITS = "Units";

        #endregion

        #region Fields

        private readonly IChangeListener<IoScalingItem> _listener;
        private readonly ILogger _logger;
        private readonly ToolboxProject _project;

        #endregion

        #region Constructors and Destructors

        public IoScalingCollection(ToolboxProject project, IChangeListener<IoScalingItem> listener, ILogger logger)
        {
            _project = project;
            _listener = listener;
            // Log entries from this class go to a child logger named "IOScaling".
            _logger = logger.GetChild("IOScaling");
        }

        #endregion

        #region Public Properties

        public DataTable IoScalingTable => _project.Database.TblIoScaling;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Appends two lines per real analog offset of the module, each ending in "\n".
        /// </summary>
        public void GetConfigText(StringBuilder builder, string prefix, Module module)
        {
            var items = GetIoScalingItems(module);
            // Drops the last two characters of the prefix and appends ":". With prefix "abcd",
            // offset 5 and min 0, the first line is "ab:5].minvalue = 0". A prefix shorter than
            // two characters makes Substring throw.
            var itemPrefix = prefix.Substring(0, prefix.Length - 2) + ":";
            foreach (var ioscaling in items)
            {
                var content = itemPrefix + ioscaling.Offset + "].minvalue = " + ioscaling.MinValueInt;
                builder.Append(content);
                builder.Append("\n");

                content = itemPrefix + ioscaling.Offset + "].maxvalue = " + ioscaling.MaxValueInt;
                builder.Append(content);
                builder.Append("\n");
            }
        }

        public List<IoScalingItem> GetIoScalingItems(Module module)
        {
            var realAiOffsets = module.ModPoints.RealAnalogOffsets;
            return GetIoScalingItems(module, realAiOffsets);
        }

        /// <summary>
        /// Returns one item per offset, in the order given, even when no table row exists; such
        /// items keep the module defaults and empty units.
        /// </summary>
        public List<IoScalingItem> GetIoScalingItems(Module module, List<int> offsets)
        {
            var id = module.Id;
            var dataSet = module.RTU.CurrentIsaDataSet;
            var card = module.SlotCard;

            var items = new List<IoScalingItem>();

            foreach (var offset in offsets)
            {
                var ioSymbol = ToolboxIoSymbols.FindToolboxIoSymbol(module.RTU, dataSet, card, offset);

                var item = new IoScalingItem(module, ioSymbol, offset);

                var row = GetRow(id, offset);
                // This read does not take the project lock that the writers hold.
                if (row != null)
                {
                    var minObj = row[MINVALUE];
                    var maxObj = row[MAXVALUE];
                    // A database null comes back as DBNull.Value, not null, so it passes this
                    // check but matches neither type test below, and the item keeps its default.
                    if (minObj != null)
                    {
                        if (minObj.GetType() == typeof(int))
                        {
                            item.MinValueInt = (int)minObj;
                        }

                        if (minObj.GetType() == typeof(double))
                        {
                            // A double is truncated toward zero, so 3.7 becomes 3 and -2.5 becomes
                            // -2.
                            item.MinValueInt = (int)(double)minObj;
                        }
                    }

                    if (maxObj != null)
                    {
                        if (maxObj.GetType() == typeof(int))
                        {
                            item.MaxValueInt = (int)maxObj;
                        }

                        if (maxObj.GetType() == typeof(double))
                        {
                            item.MaxValueInt = (int)(double)maxObj;
                        }
                    }

                    var unitsObj = row[UNITS];
                    // Units of any non-string type, including DBNull, become an empty string.
                    if (unitsObj.GetType() == typeof(string))
                    {
                        item.Units = (string)unitsObj;
                    }
                    else
                    {
                        item.Units = "";
                    }
                }

                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// The default is converted decimal to double and the result back to decimal, so it may not
        /// round-trip exactly.
        /// </summary>
        public decimal GetMaxValue(int componentId, int offset, decimal defaultValue)
        {
            return (decimal)GetDouble(componentId, offset, MAXVALUE, (double)defaultValue);
        }

        public decimal GetMinValue(int componentId, int offset, decimal defaultValue)
        {
            return (decimal)GetDouble(componentId, offset, MINVALUE, (double)defaultValue);
        }

        /// <summary>
        /// If no row exists, a new one is added with only the id, offset and this field set;
        /// Enabled and Units are left unset.
        /// </summary>
        public void SetMaxValue(int componentId, int offset, int value)
        {
            SetValue(componentId, offset, MAXVALUE, value);
        }

        public void SetMinValue(int componentId, int offset, int value)
        {
            SetValue(componentId, offset, MINVALUE, value);
        }

        /// <summary>
        /// Updates the matching row or adds a new one, sets Enabled to true, and notifies the
        /// listener once per item while still holding the lock.
        /// </summary>
        public void StoreIoScalingItems(IEnumerable<IoScalingItem> items)
        {
            lock (_project)
            {
                foreach (var item in items)
                {
                    var row = GetRow(item.ComponentId, item.Offset);
                    if (row == null)
                    {
                        row = IoScalingTable.NewRow();
                        IoScalingTable.Rows.Add(row);
                    }

                    row[COMPONENTID] = item.ComponentId;
                    row[OFFSET] = item.Offset;
                    row[ENABLED] = true;
                    row[MINVALUE] = item.MinValueInt;
                    row[MAXVALUE] = item.MaxValueInt;
                    row[UNITS] = item.Units.Clone();

                    _listener.OnChange(item);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns defaultVal when no row matches. The cast is an unbox, so it succeeds only for a
        /// stored boxed double; an int, DBNull or other value is logged and the default is
        /// returned.
        /// </summary>
        private double GetDouble(int componentId, int offset, string field, double defaultVal)
        {
            var value = defaultVal;
            var row = GetRow(componentId, offset);
            if (row != null)
            {
                try
                {
                    value = (double)row[field];
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Exception reading double value.", e);
                }
            }

            return value;
        }

        /// <summary>
        /// Only the first match is used when several rows share the same component id and offset;
        /// rows deleted from the table are excluded.
        /// </summary>
        private DataRow GetRow(int componentId, int offset)
        {
            DataRow row = null;
            var rows = IoScalingTable.Select(COMPONENTID + " = " + componentId + " and " + OFFSET + " = " + offset, "", DataViewRowState.CurrentRows);
            if (rows != null && rows.Length > 0)
            {
                row = rows[0];
            }

            return row;
        }

        /// <summary>
        /// Takes the same project lock as StoreIoScalingItems, so a find-then-add cannot interleave
        /// with it.
        /// </summary>
        private void SetValue(int componentId, int offset, string field, object value)
        {
            lock (_project)
            {
                var row = GetRow(componentId, offset);
                if (row == null)
                {
                    row = IoScalingTable.NewRow();
                    row[COMPONENTID] = componentId;
                    row[OFFSET] = offset;
                    IoScalingTable.Rows.Add(row);
                }

                row[field] = value;
            }
        }

        #endregion
    }
}
