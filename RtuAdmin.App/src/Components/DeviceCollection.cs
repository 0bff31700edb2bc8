/*
 * Base for the collections that wrap a device DataTable and its parameter DataTable. It provides
 * name and number uniqueness searches, child id lookups and the reassignment of processor ids in
 * the parameters. Every row scan skips rows marked Deleted, so pending deletions free their names
 * and numbers. Subclasses supply how a row's name and number are read through GetName and
 * GetNumber. NextDeviceIndex is state shared between UniqueName calls, and this class only
 * increases it, so each name search resumes after the index where the previous one stopped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace RtuAdmin.App.Components
{
    public abstract class DeviceCollection : Framework.ModelLayer.IDeviceCollection
    {
        protected readonly ToolboxProject Project;
        /// <summary>
        /// Starts at 0, so the first UniqueName call tries the bare prefix.
        /// </summary>
        protected int NextDeviceIndex;

        public Framework.IDevice SelectedDevice;

        protected DeviceCollection(DataTable devTable, DataTable paramTable, ToolboxProject tbproject)
        {
            SelectedDevice = null;
            DeviceTable = devTable;
            ParamTable = paramTable;
            Project = tbproject;
        }

        public DataTable ParamTable { get; private set; }

        #region IDeviceCollection Members

        public DataTable DeviceTable { get; set; }

        /// <summary>
        /// Returns the idColumn values of non-deleted rows whose parentColumn equals parentId; a
        /// DBNull in either column makes the int cast throw.
        /// </summary>
        public ICollection<int> GetChildIds(string parentColumn, string idColumn, int parentId)
        {
            var rows = GetRows(parentColumn, parentId);
            var idList = new List<int>();
            foreach (var row in rows)
            {
                var id = (int)row[idColumn];
                idList.Add(id);
            }
            return idList;
        }
        
        /// <summary>
        /// Every current row of the parameter table that carries oldId is moved to newId; the edit
        /// count is raised even when the two ids are equal and nothing changes.
        /// </summary>
        public void ChangeProcessorId(int oldId, int newId)
        {
            if (oldId != newId)
            {
                // Any exception during the scan is swallowed, so rows updated before it keep newId
                // and the rest keep oldId.
                try
                {
                    //  Select all current rows of the parameter table
                    var rows = ParamTable.Select("", "", DataViewRowState.CurrentRows);
                    foreach (DataRow row in rows)
                    {
                        int id = Device.GetProcessorId(row);
                        if (id == oldId)
                        {
                            Device.SetProcessorId(row, newId);
                        }
                    }
                }
                catch (Exception)
                {
                    // Do nothing - Some tables may not exist
                }
            }
            Project.Modules.IncEditCount();
        }

        /// <summary>
        /// Compares case-insensitively against the Name column, so "cp30" clashes with "CP30";
        /// UniqueName compares case-sensitively instead.
        /// </summary>
        public bool CheckNameIsUnique(string name)
        {
            var collection = GetNameCollection();
            foreach (var s in collection)
            {
                if (name.Equals(s, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        public string UniqueName(string rawPrefix, int maxLength, Framework.IProject project)
        {
            // A project without this folder yet has no folder names to avoid.
            string isaPath = project.ProjectPath + @"\ISaGRAF";
            // Only the folder names are kept, to be compared with the candidate names below.
            var isaDirectories = Directory.Exists(isaPath) ? Directory.GetDirectories(isaPath) : new string[0];
            int i;
            for (i = 0; i < isaDirectories.Length; i++)
            {
                isaDirectories[i] = Path.GetFileName(isaDirectories[i]);
            }

            var prefix = (string)rawPrefix.Clone();
            bool foundDuplicate;
            string tryName;

            // Get a new DeviceIndex whenever we call AddNewDevice()
            do
            {
                // Every pass, the first one included, advances the shared index, so once a name
                // has been handed out the bare prefix is not offered again.
                NextDeviceIndex++;
                // Example with maxLength 8: prefix "CP30" gives "CP30" at index 1 and "CP30 2" at
                // index 2, while prefix "Processor" at index 2 gives "Proces 2".
                tryName = GetNameToTry(maxLength, prefix);
                foundDuplicate = false;
                for (int index = 0; index < DeviceTable.Rows.Count && !foundDuplicate; index++)
                {
                    var row = DeviceTable.Rows[index];
                    if (row.RowState != DataRowState.Deleted)
                    {
                        // A case-sensitive match against each live row's name.
                        if (GetName(row).Equals(tryName)) foundDuplicate = true;
                    }
                }
                if (!foundDuplicate)
                {
                    // looking for name in ISaGRAF dir because 
                    // ISaGRAF files/dir not present when opening a project.
                    foreach (string str in isaDirectories)
                    {
                        // A folder in the ISaGRAF directory also blocks a name, even when no row
                        // has it.
                        if (str.Equals(tryName))
                            foundDuplicate = true;
                    }
                }
            } while (foundDuplicate);

            return tryName;
        }

        public int UniqueNumber(int startNum)
        {
            bool foundDuplicate;
            // Starts one below, so the first candidate tested is startNum itself.
            int tryId = startNum - 1;

            // Get a new Unique Id whenever we call AddNewDevice()
            do
            {
                tryId++;
                foundDuplicate = false;
                for (int index = 0; index < DeviceTable.Rows.Count && !foundDuplicate; index++)
                {
                    var row = DeviceTable.Rows[index];
                    if (row.RowState != DataRowState.Deleted)
                    {
                        // A null number never equals tryId. For example, live numbers 1, 2 and 4
                        // with startNum 1 give 3.
                        if (GetNumber(row) == tryId)
                            foundDuplicate = true;
                    }
                }
            } while (foundDuplicate);

            return tryId;
        }

        #endregion

        /// <summary>
        /// Index 1 gives the bare prefix. Later indexes append a space and the index, cutting the
        /// prefix so that the whole name fits in maxLength.
        /// </summary>
        private string GetNameToTry(int maxLength, string prefix)
        {
            string name;
            
            if (NextDeviceIndex == 1)
                name = String.Format("{0}", prefix);
            else
            {
                string devIndexString = " " + NextDeviceIndex;
                int maxPrefixLen = maxLength - devIndexString.Length;
                // The cut changes only this parameter copy, so every call starts again from the
                // full prefix.
                if (prefix.Length > maxPrefixLen)
                    prefix = prefix.Substring(0, maxPrefixLen);
                name = String.Format("{0} {1}", prefix, NextDeviceIndex);
            }
            return name;
        }

        private ICollection<DataRow> GetRows(string columnName, int wantedVal)
        {
            var rows = new List<DataRow>();
            for (int index = 0; index < DeviceTable.Rows.Count; index++)
            {
                var row = DeviceTable.Rows[index];
                if (row.RowState != DataRowState.Deleted)
                {
                    int val = (int)row[columnName];
                    if (val == wantedVal)
                    {
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        protected abstract string GetName(DataRow row);

        protected abstract int? GetNumber(DataRow row);

        protected ICollection<string> GetNameCollection()
        {
            return GetNameCollection("Name");
        }

        //Returns the names of all devices that are not deleted
        protected ICollection<string> GetNameCollection(string nameFieldName)
        {
            var nameList = new List<string>();
            for (int index = 0; index < DeviceTable.Rows.Count; index++)
            {
                var row = DeviceTable.Rows[index];
                if (row.RowState != DataRowState.Deleted)
                {
                    // A DBNull name makes the string cast throw.
                    string name = (string)row[nameFieldName];
                    nameList.Add(name);
                }
            }
            return nameList;
        }

        protected DataRow GetByPrimaryKey(int primaryKey)
        {
            // Rows.Find needs a primary key on the table and returns null when no row matches.
            return DeviceTable.Rows.Find(primaryKey);
        }

        protected int UniqueNumber()
        {
            // Searches upward from 1.
            return UniqueNumber(1);
        }
    }
}
