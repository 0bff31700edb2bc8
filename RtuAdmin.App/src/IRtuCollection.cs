/*
 * Extends the device collection with lookup of an RTU by integer id or by name, deletion,
 * enumeration and read-only Changed, Count and IsSaving flags.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App
{
    public interface IRtuCollection : Framework.ModelLayer.IDeviceCollection
    {
        bool Changed { get; }

        int Count { get; }

        bool IsSaving { get; }

        /// <summary>
        /// Takes the concrete Rtu while GetAll yields IRtu, so an item from GetAll must be cast
        /// before it can be passed here.
        /// </summary>
        void Delete(Rtu rtu);

        Rtu FindRtu(int id);

        Rtu FindRtu(string name);

        IEnumerable<IRtu> GetAll();
    }
}
