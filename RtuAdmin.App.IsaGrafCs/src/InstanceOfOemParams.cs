/*
 * Maintains three OEM parameter rows for each device instance. The first row holds the slot number
 * and the other two hold "0". Create reuses an instance's rows when exactly three exist and
 * otherwise replaces them. Delete marks the rows deleted, and Find returns only current rows, so
 * deleted rows are ignored afterwards.
 */
using System.Data;

namespace RtuAdmin.App.IsaGrafCs
{
    public class InstanceOfOemParams
    {
        public static void Create(int refInstance, IsaGrafDevice isaDevice, int slot, IIsaGrafDataSet isaData)
        {
            DataRow[] newRows = Find(refInstance, isaData);
            // Any count other than three, including none, is cleared and rebuilt. With no rows,
            // Delete loops over an empty array.
            if (newRows != null && newRows.Length != 3)
            {
                Delete(refInstance, isaData);
                newRows = null;
            }

            int refOemParam = isaDevice.RefOemParam;
            DataTable table = isaData.TblInstOfOemParams;
            if (newRows == null)
            {
                newRows = new DataRow[3];
                for (int i = 0; i < 3; i++)
                {
                    newRows[i] = table.NewRow();
                    isaData.TblInstOfOemParams.Rows.Add(newRows[i]);
                }
            }

            // Parameter refs run consecutively from the device's RefOemParam. With RefOemParam 10
            // and slot 3, the rows become (10, "3"), (11, "0") and (12, "0"). Reused rows are
            // overwritten in the order Find returned them.
            newRows[0]["RefInstance"] = refInstance;
            newRows[0]["RefOemParameter"] = refOemParam;
            newRows[0]["Value"] = slot.ToString();
            newRows[1]["RefInstance"] = refInstance;
            newRows[1]["RefOemParameter"] = refOemParam + 1;
            newRows[1]["Value"] = "0";
            newRows[2]["RefInstance"] = refInstance;
            newRows[2]["RefOemParameter"] = refOemParam + 2;
            newRows[2]["Value"] = "0";
        }

        /// <summary>
        /// Deletes the OemParams rows of the specified instance.
        /// </summary>
        /// <param name="refInstance"></param>
        /// <param name="isaData"></param>
        public static void Delete(int refInstance, IIsaGrafDataSet isaData)
        {
            DataRow[] paramRows = Find(refInstance, isaData);
            foreach (DataRow paramRow in paramRows)
            {
                paramRow.Delete();
            }
        }

        public static DataRow[] Find(int refInstance, IIsaGrafDataSet isaData)
        {
            string where = "RefInstance = " + refInstance;
            DataRow[] matches = isaData.TblInstOfOemParams.Select(where, "", System.Data.DataViewRowState.CurrentRows);
            return matches;
        }
    }
}
