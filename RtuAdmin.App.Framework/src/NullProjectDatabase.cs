/*
 * An IProjectDatabase with no backing file: every table property holds an empty DataTable created
 * in the constructor, so readers can enumerate rows and find none, while Load and Save both throw
 * RtuAdminException.
 */
using System.Data;
using RtuAdmin.App.Framework.Exceptions;

namespace RtuAdmin.App.Framework
{
    public class NullProjectDatabase : IProjectDatabase
    {
        /// <summary>
        /// Each table is created here and its setter is private, so the same empty instance is
        /// returned for the object's whole lifetime; rows that callers add stay in memory only,
        /// since Save cannot persist them.
        /// </summary>
        public NullProjectDatabase()
        {
            TblPortPassThru = new DataTable();
            TblBp = new DataTable();
            TblBpParam = new DataTable();
            TblComponent = new DataTable();
            TblComponentParam = new DataTable();
            TblGroup = new DataTable();
            TblIoScaling = new DataTable();
            TblNetworkList = new DataTable();
            TblNetworkListParam = new DataTable();
            TblPhoneList = new DataTable();
            TblPort = new DataTable();
            TblPortParam = new DataTable();
            TblProtocol = new DataTable();
            TblProtocolParam = new DataTable();
            TblSlot = new DataTable();
            TblProjectParam = new DataTable();
            TblRtu = new DataTable();
            TblComponentClass = new DataTable();
            TblPortClass = new DataTable();
            TblProtocolClass = new DataTable();
        }

        public DataTable TblPortPassThru { get; private set; }
        public DataTable TblBp { get; private set; }
        public DataTable TblBpParam { get; private set; }
        public DataTable TblComponent { get; private set; }
        public DataTable TblComponentParam { get; private set; }
        public DataTable TblGroup { get; private set; }
        public DataTable TblIoScaling { get; private set; }
        public DataTable TblNetworkList { get; private set; }
        public DataTable TblNetworkListParam { get; private set; }
        public DataTable TblPhoneList { get; private set; }
        public DataTable TblPort { get; private set; }
        public DataTable TblPortParam { get; private set; }
        public DataTable TblProtocol { get; private set; }
        public DataTable TblProtocolParam { get; private set; }
        public DataTable TblSlot { get; private set; }
        public DataTable TblProjectParam { get; private set; }
        public DataTable TblRtu { get; private set; }
        /// <summary>
        /// Unlike the tables, UpdateHandler has a public setter and starts out null.
        /// </summary>
        public DataAdapterUpdatesHandler UpdateHandler { get; set; }
        public DataTable TblComponentClass { get; private set; }
        public DataTable TblPortClass { get; private set; }
        public DataTable TblProtocolClass { get; private set; }

        /// <summary>
        /// Throws instead of loading, so opening a project through this object fails with
        /// RtuAdminException whatever dataBasePath holds.
        /// </summary>
        public void Load(string dataBasePath)
        {
            throw new RtuAdminException();
        }

        /// <summary>
        /// Saving fails the same way; databasePath is not examined.
        /// </summary>
        public void Save(string databasePath)
        {
            throw new RtuAdminException();
        }
    }
}
