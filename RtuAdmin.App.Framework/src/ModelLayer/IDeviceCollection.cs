/*
 * Pairs a replaceable device DataTable with a read-only parameter table and a child-id lookup by
 * column names.
 */
using System.Collections.Generic;
using System.Data;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IDeviceCollection
    {
        DataTable DeviceTable { get; set; }

        DataTable ParamTable { get; }

        ICollection<int> GetChildIds(string parentColumn, string idColumn, int parentId);
    }
}
