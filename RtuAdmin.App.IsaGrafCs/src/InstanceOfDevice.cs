/*
 * Maintains rows of the shared data set's InstanceOfDevice table. Create appends a device instance
 * and returns its RefInstance, SetNumChannels changes a row's channel count, and Delete marks a
 * row deleted. Delete and SetNumChannels locate rows through Find, which sees only current rows.
 * Each public method locks the data set object, so its read-then-write steps do not interleave
 * with other code that locks the same object.
 */
using System;

namespace RtuAdmin.App.IsaGrafCs
{
    public class InstanceOfDevice
    {
        /// <summary>
        /// Inserts a row into the InstanceOfDevice table.
        /// </summary>
        /// <param name="refDevice"></param>
        /// <param name="numChans"></param>
        /// <param name="isaData"></param>
        /// <returns>The refInstance of the added row.</returns>
        public static int Create(int refDevice, int numChans, IIsaGrafDataSet isaData)
        {
            int refInstance = 0;
            lock (isaData)
            {
                System.Data.DataRow newRow = isaData.TblInstOfDevice.NewRow();
                // Order and Index each take one more than the table's present maximum, so a
                // highest Index of 4 gives the new row 5. Both maximums are read and the row is
                // added inside the lock, so callers locking the same object cannot get the same
                // value.
                int order = 1 + DbTable.MaxOrder(isaData.TblInstOfDevice);
                int maxIndex = 1 + DbTable.Max(isaData.TblInstOfDevice, "Index");
                newRow["RefDevice"] = refDevice;
                newRow["Index"] = maxIndex;
                newRow["Order"] = order;
                newRow["NbOfChannels"] = numChans;
                newRow["RefResource"] = isaData.RefResource;
                isaData.TblInstOfDevice.Rows.Add(newRow);
                // RefInstance is never set here. It is read back once the row is in the table, so
                // its value comes from the table's own column settings.
                refInstance = (int)newRow["RefInstance"];
            }

            return refInstance;
        }

        /// <summary>
        /// Deletes the specified row from the InstanceOfDevice table.
        /// </summary>
        /// <param name="refInstance"></param>
        /// <param name="isaData"></param>
        public static void Delete(int refInstance, IIsaGrafDataSet isaData)
        {
            lock (isaData)
            {
                System.Data.DataRow instOfDeviceRow = Find(refInstance, isaData);
                // When no current row matches, Delete and SetNumChannels do nothing and raise no
                // error.
                if (instOfDeviceRow != null)
                {
                    instOfDeviceRow.Delete();
                }
            }
        }

        private static System.Data.DataRow Find(int refInstance, IIsaGrafDataSet isaData)
        {
            string where = "RefInstance = " + refInstance;
            System.Data.DataRow[] matches = isaData.TblInstOfDevice.Select(where, "", System.Data.DataViewRowState.CurrentRows);
            if (matches != null && matches.Length > 0)
            {
                return matches[0];
            }

            return null;
        }

        public static void SetNumChannels(int numChans, int refInstance, IIsaGrafDataSet isaData)
        {
            lock (isaData)
            {
                System.Data.DataRow instRow = Find(refInstance, isaData);
                if (instRow != null)
                {
                    instRow["NbOfChannels"] = numChans;
                }
            }
        }
    }
}
