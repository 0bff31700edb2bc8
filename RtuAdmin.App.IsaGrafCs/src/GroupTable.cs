/*
 * Manages the group table of the ISaGRAF dataset: it creates groups on demand, looks up their ids,
 * and renames, deletes and merges groups. Each group row carries a display text (SingleTextLine),
 * a Name made from that text by turning spaces into underscores, and a RefGroup id.
 * UNGROUPED_GROUP (0) stands for no group. Construction makes sure the General and IEC Variables
 * groups exist. Rows created through Add are tracked until Accept keeps them or Revert deletes
 * them.
 */
using System.Collections.Generic;
using System.Data;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.IsaGrafCs
{
    public class GroupTable : DbTable
    {
        public const int UNGROUPED_GROUP = 0;

        /// <summary>
        /// Unlike the other names, this one is an instance field, because FixKfGroup changes it for
        /// one table.
        /// </summary>
        private string KF_NAME = "Kingfisher_Registers";

        /// <summary>
        /// Rows added since construction or since the last Accept; Revert deletes exactly these.
        /// </summary>
        private LinkedList<DataRow> _recentlyAdded;

        private static string AI_NAME = "Analog_Inputs";
        private static string AO_NAME = "Analog_Outputs";
        private static string DI_NAME = "Digital_Inputs";
        private static string DNP_NAME = "DNP_Variables";
        private static string DO_NAME = "Digital_Outputs";
        private static string GENERAL_NAME = "General";
        /// <summary>
        /// IEC_NAME is the Name that Add derives from IEC_SINGLETEXTLINE by replacing the space, so
        /// IecGroup finds the group that Init creates.
        /// </summary>
        private static string IEC_NAME = "IEC_Variables";
        private static string IEC_SINGLETEXTLINE = "IEC Variables";
        private static string MODBUS_NAME = "Modbus_Variables";

        public GroupTable(IsaGrafDataSet dataSet, ILogger logger) : base(dataSet, dataSet.TblGroup, logger)
        {
            Init();
        }

        public GroupTable(IsaGrafDataSet dataSet, DataTable table, ILogger logger) : base(dataSet, table, logger)
        {
            Init();
        }

        /// <summary>
        /// Each group property looks the id up by Name on every read and returns UNGROUPED_GROUP
        /// when the group is missing.
        /// </summary>
        public int AiGroup => GetRefGroupFromName(AI_NAME);

        public int AoGroup => GetRefGroupFromName(AO_NAME);

        public int DiGroup => GetRefGroupFromName(DI_NAME);

        public int DnpGroup => GetRefGroupFromName(DNP_NAME);

        public int DoGroup => GetRefGroupFromName(DO_NAME);

        public int GeneralGroup => GetRefGroupFromName(GENERAL_NAME);

        public int IecGroup => GetRefGroupFromName(IEC_NAME);

        public int KfGroup => GetRefGroupFromName(KF_NAME);

        public int ModbusGroup => GetRefGroupFromName(MODBUS_NAME);

        public void Accept()
        {
            // Clearing the list keeps the new groups: a later Revert no longer deletes them.
            _recentlyAdded.Clear();
        }

        public int Add(string name)
        {
            var refGroup = 0;
            // Lookup is by display text, not Name, so an existing group with this text is reused
            // rather than duplicated.
            DataRow row = Find("SingleTextLine", name);
            if (row == null)
            {
                row = Table.NewRow();
                row["RefResource"] = IsaDataSet.RefResource;
                row["SingleTextLine"] = name;
                // Example: "My Pumps" gets the Name "My_Pumps".
                var variable = name.Replace(' ', '_');
                row["Name"] = variable;
                _recentlyAdded.AddLast(row);

                Table.Rows.Add(row);
            }

            // RefGroup is never written here, so for a new row the id read back is whatever the
            // table's column setup assigns when the row is added.
            refGroup = (int)row["RefGroup"];

            return refGroup;
        }

        public void Delete(int refGroup)
        {
            // General and IEC Group are protected
            if (refGroup < 0 || refGroup > IecGroup)
            {
                DataRow row = Find("RefGroup", refGroup);
                if (row != null)
                {
                    row.Delete();
                }
            }
        }

        public void FixKfGroup(string kfName)
        {
            // Example: kfName "Foo" gives the Name Foo_Registers and the text "Foo Registers".
            // KF_NAME is updated even when no group exists yet, so KfGroup afterwards looks for
            // the new name.
            var newName = kfName + "_Registers";
            if (newName != KF_NAME)
            {
                var refGroup = GetRefGroupFromName(KF_NAME);
                if (refGroup != UNGROUPED_GROUP)
                {
                    SetName(refGroup, newName);
                    SetSingleTextLine(refGroup, kfName + " Registers");
                }

                KF_NAME = newName;
            }
        }

        public string GetName(int refGroup)
        {
            string result;
            DataRow row = GetRow(refGroup);
            if (row != null)
            {
                result = (string)row["Name"];
            }
            else
            {
                // Ids with no row report the name Ungrouped. This includes UNGROUPED_GROUP unless
                // some row has RefGroup 0.
                result = "Ungrouped";
            }

            return result;
        }

        private int GetRefGroupFromName(string value)
        {
            var refGroup = UNGROUPED_GROUP;
            DataRow row = Find("Name", value);
            if (row != null)
            {
                refGroup = (int)row["RefGroup"];
            }

            return refGroup;
        }

        public int GetRefGroupFromSingleTextLine(string name)
        {
            var refGroup = UNGROUPED_GROUP;
            DataRow row = Find("SingleTextLine", name);
            if (row != null)
            {
                refGroup = (int)row["RefGroup"];
            }
            else
            {
                // Unlike GetRefGroupFromName, this creates a missing group, so the lookup adds a
                // row that a later Revert would delete.
                refGroup = Add(name);
            }

            return refGroup;
        }

        public DataRow GetRow(int refGroup)
        {
            DataRow row = Find("RefGroup", refGroup);
            return row;
        }

        public string GetSingleTextLine(int refGroup)
        {
            string result;
            DataRow row = GetRow(refGroup);
            if (row != null)
            {
                // Handle database nulls
                var obj = row["SingleTextLine"];
                // DBNull is mapped to an empty string so the string cast below cannot fail.
                if (obj is System.DBNull)
                {
                    result = string.Empty;
                }
                else
                {
                    result = (string)obj;
                }
            }
            else
            {
                result = "Ungrouped";
            }

            return result;
        }

        public LinkedList<Pair> Merge(DataTable mergeTable)
        {
            // Groups are matched by Name, and a missing one is created with that Name as its text.
            // Only differing ids produce a pair: an incoming RefGroup 4 whose Name exists here as
            // 7 yields 4→7, in the Src/Dest shape that Renumber takes.
            var changes = new LinkedList<Pair>();

            foreach (DataRow row in mergeTable.Rows)
            {
                // Deleted rows are skipped because their values cannot be read.
                if (row.RowState != DataRowState.Deleted)
                {
                    var refGroup = (int)row["RefGroup"];
                    var name = (string)row["Name"];
                    var refGroupExisting = GetRefGroupFromName(name);

                    if (refGroupExisting == UNGROUPED_GROUP)
                    {
                        refGroupExisting = Add(name);
                    }

                    if (refGroup != refGroupExisting)
                    {
                        Pair pair = new Pair();
                        pair.Src = refGroup;
                        pair.Dest = refGroupExisting;
                        changes.AddLast(pair);
                    }
                }
            }

            return changes;
        }

        public void Rename(int refGroup, string newSingleTextLine)
        {
            // "Ungrouped", in any letter case and with surrounding spaces, is reserved, so such a
            // rename is ignored.
            if (newSingleTextLine.ToLower().Trim() == "ungrouped")
            {
                return;
            }

            var newName = newSingleTextLine.Replace(' ', '_');
            // Renaming the ungrouped pseudo-group creates a real group and passes the old and new
            // ids to Symbols.MoveRowsInGroup.
            if (refGroup == UNGROUPED_GROUP)
            {
                refGroup = Add(newSingleTextLine);

                IsaDataSet.Symbols.MoveRowsInGroup(UNGROUPED_GROUP, refGroup);
            }

            SetName(refGroup, newName);
            SetSingleTextLine(refGroup, newSingleTextLine);
        }

        public void Revert()
        {
            foreach (DataRow row in _recentlyAdded)
            {
                // Delete on a row still in the Added state removes it from the table outright
                // rather than marking it deleted.
                row.Delete();
            }

            _recentlyAdded.Clear();
        }

        private void SetName(int refGroup, string newName)
        {
            // Null or empty names are ignored, and the cell is written only when the value
            // differs.
            if (newName != null && newName.Length > 0)
            {
                DataRow row = GetRow(refGroup);
                if (row != null)
                {
                    var refName = (string)row["Name"];
                    if (refName != newName)
                    {
                        row["Name"] = newName;
                    }
                }
            }
        }

        private void SetSingleTextLine(int refGroup, string newName)
        {
            // Same guard as SetName: empty input is ignored and an unchanged text is not
            // rewritten.
            if (newName != null && newName.Length > 0)
            {
                DataRow row = GetRow(refGroup);
                if (row != null)
                {
                    // A DBNull SingleTextLine reads as null, as GetSingleTextLine also
                    // handles it.
                    var refName = row["SingleTextLine"] as string;
                    if (refName != newName)
                    {
                        row["SingleTextLine"] = newName;
                    }
                }
            }
        }

        private void Init()
        {
            _recentlyAdded = new LinkedList<DataRow>();

            // Both default groups go through Add, so they join _recentlyAdded; a Revert before any
            // Accept deletes them too.
            Add(GENERAL_NAME);
            Add(IEC_SINGLETEXTLINE);
        }
    }
}
