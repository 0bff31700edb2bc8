/*
 * Fills in the offset part of slot:channel:offset references in DNP3 symbol parameter strings.
 * Each comma-separated value is normalized first, and only values that have a slot and channel but
 * an offset of -1 are rewritten. For those, the RTU type and the module type at that slot select a
 * module point layout, which converts the channel into an offset for the IoType chosen by
 * direction and data type. Values that already have an offset pass through unchanged, so every
 * module can be processed on every run.
 */
using System;
using System.Collections.Generic;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator000610Dnp3FixOffset : MigrateDnp3ParamatersStringsBase, IDatabaseMigrator
    {
        /// <summary>
        /// Keyed by direction first, then by data type. Only Input and Output have entries, and
        /// only DI, SINT and UINT within each, so any other pair makes the lookup at the offset
        /// step throw KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<RtuAdmin.App.IsaGrafCs.DataDirection, IDictionary<DataType, IoType>>
            _maps;

        private readonly IDictionary<DataType, IoType> _inputDataTypeToIoTypeMap = new Dictionary<DataType, IoType>
        {
            {DataType.DI, IoType.DigitalInputModule},
            {DataType.SINT, IoType.AnalogInputModule},
            {DataType.UINT, IoType.AnalogInputModule},
        };

        private readonly IDictionary<DataType, IoType> _outputDataTypeToIoTypeMap = new Dictionary<DataType, IoType>
        {
            {DataType.DI, IoType.DigitalOutputModule},
            {DataType.SINT, IoType.AnalogOutputModule},
            {DataType.UINT, IoType.AnalogOutputModule},
        };

        public Migrator000610Dnp3FixOffset(string projectPath, IReport report, ILogger logger)
            : base(projectPath, report, logger.GetChild("000610"))
        {
            _maps = new Dictionary<RtuAdmin.App.IsaGrafCs.DataDirection, IDictionary<DataType, IoType>>
            {
                { RtuAdmin.App.IsaGrafCs.DataDirection.Input, _inputDataTypeToIoTypeMap }, 
                { RtuAdmin.App.IsaGrafCs.DataDirection.Output, _outputDataTypeToIoTypeMap }, 
            };
        }

        public string Description { get { return "Build offset field in <SlotCard>:<Channel>:<Offset> references."; } }

        public SchemaVersion ToVersion { get { return new SchemaVersion(0, 6, 10); } }

        internal override string MigrateParametersString(string name, string[] values, bool channelOffsetFormat, RtuAdmin.Dictionary.DataType dataType, string type, RtuAdmin.App.IsaGrafCs.DataDirection direction, int processorSlotId, MigratingProjectConnection projectDatabaseConnection, System.Data.OleDb.OleDbConnection isagrafDatabaseConnection)
        {
            var newValues = new List<string>();
            foreach (var value in values)
            {
                var noReferenceValue = value;
                // Normalizing first drops trailing -1 fields beyond the third before the check
                // below, so '2:5:-1:-1' is treated like '2:5:-1'.
                noReferenceValue = CleanNoReferenceValue(noReferenceValue);

                if (noReferenceValue.Contains(":") &&
                    !noReferenceValue.Equals("-1:-1:-1", StringComparison.InvariantCulture) &&
                    noReferenceValue.EndsWith("-1")) // Has slot and channel but no offset.
                {
                    if (direction == RtuAdmin.App.IsaGrafCs.DataDirection.Unspecified)
                    {
                        // direction is a parameter, so the value found here is kept for the
                        // remaining values of this symbol, and the database update runs at most
                        // once per call.
                        direction = FixDirection(name, isagrafDatabaseConnection);
                    }

                    var slotChannelOffset = noReferenceValue.Split(':');
                    var oldSlot = int.Parse(slotChannelOffset[0]);
                    var oldChannel = int.Parse(slotChannelOffset[1]);

                    var rtuId = GetRtuId(processorSlotId);
                    var rtuType = GetRtuType(rtuId);
                    RTUModuleType moduleType;
                    // G30 module types are looked up by processor slot; other RTU types are looked
                    // up by RTU id through the project database.
                    if (rtuType == RtuTypes.G30)
                    {
                        moduleType = GetG30ModuleType(processorSlotId, oldSlot);
                    }
                    else
                    {
                        moduleType = GetCp30ModuleType(rtuId, oldSlot, 0, projectDatabaseConnection);
                    }

                    var newpoints = ModulePointsFactory.GetModulePointTypes(rtuType, moduleType);
                    // Example: '2:5:-1' gives slot 2 and channel 5, and the layout is asked for
                    // the offset of channel 6, because the stored channel is passed plus one.
                    var offsetFromChannel = newpoints.GetOffsetFromChannel(oldChannel + 1, _maps[direction][dataType]);

                    // Make sure a valid reference has a channel value.
                    if (offsetFromChannel >= 0 && oldChannel < 0) oldChannel = 0;

                    var newValue = string.Format("{0}:{1}:{2}", oldSlot, oldChannel, offsetFromChannel);
                    Logger.Debug("Migrating RTU {0} symbol {1} offset field. From {2} to {3}.", rtuId, name, noReferenceValue, newValue);
                    newValues.Add(newValue);
                }
                else
                {
                    newValues.Add(noReferenceValue); // Probably already migrated.
                }

            }

            return string.Join(",", newValues.ToArray());
        }

        private RtuAdmin.App.IsaGrafCs.DataDirection FixDirection(string name, System.Data.OleDb.OleDbConnection isagrafDatabaseConnection)
        {
            // Any name containing AI or BI is treated as input and every other name as output;
            // single quotes in the name are doubled so it stays one SQL string literal when
            // written back to the IsaGraf Symbols table.
            var direction = name.Contains("AI") || name.Contains("BI")
                               ? RtuAdmin.App.IsaGrafCs.DataDirection.Input
                               : RtuAdmin.App.IsaGrafCs.DataDirection.Output;
            var statement = string.Format("UPDATE Symbols SET RefDirection = {0} WHERE Name= '{1}'", (int)direction, name.Replace("'", "''"));
            DbUtil.DoCommand(statement, isagrafDatabaseConnection);
            Logger.Debug("Updated symbol '{0}' direction to {1}.", name, direction);
            return direction;
        }

        /// <summary>
        /// '-1:-3:-1' is mapped to the plain no-reference form, so the caller's '-1:-1:-1' check
        /// skips it. After that, only trailing '-1' fields past the third are removed: '2:5:-1:-1'
        /// becomes '2:5:-1', while '2:5:-1:7' keeps all four fields.
        /// </summary>
        private static string CleanNoReferenceValue(string value)
        {
            if (value.Equals("-1:-3:-1")) value = "-1:-1:-1";

            var temp = new List<string>(value.Split(':'));
            if (temp.Count > 3)
            {
                // Get rid of extra parameters.
                while (temp.Count > 3 && temp[temp.Count - 1].Equals("-1", StringComparison.InvariantCulture))
                {
                    temp.RemoveAt(temp.Count - 1);
                }

                value = string.Join(":", temp.ToArray());
            }

            return value;
        }

        protected override bool ModuleRequiresMigration(string moduleIsaGrafFolderName, MigratingProjectConnection conn)
        {
            return true;
        }
    }
}
