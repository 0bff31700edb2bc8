/*
 * In-memory tables of a project database, one DataTable each, loaded from and saved to a path.
 * Five main tables have a matching Param table: Bp, Component, NetworkList, Port and Protocol.
 */
using System.Data;
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IProjectDatabase
    {
        DataTable TblPortPassThru { get; }

        DataTable TblBp { get; }

        DataTable TblBpParam { get; }

        DataTable TblComponent { get; }

        DataTable TblComponentParam { get; }

        DataTable TblGroup { get; }

        DataTable TblIoScaling { get; }

        DataTable TblNetworkList { get; }

        DataTable TblNetworkListParam { get; }

        DataTable TblPhoneList { get; }

        DataTable TblPort { get; }

        DataTable TblPortParam { get; }

        DataTable TblProtocol { get; }

        DataTable TblProtocolParam { get; }

        DataTable TblSlot { get; }

        DataTable TblProjectParam { get; }

        DataTable TblRtu { get; }

        /// <summary>
        /// UpdateHandler is settable, so the handler for data-adapter updates can be swapped after
        /// construction.
        /// </summary>
        DataAdapterUpdatesHandler UpdateHandler { get; set; }

        DataTable TblComponentClass { get; }
        DataTable TblPortClass { get; }
        DataTable TblProtocolClass { get; }

        /// <summary>
        /// Load and Save each take a path, so a project can be saved to a different file than the
        /// one it was loaded from.
        /// </summary>
        void Load(string dataBasePath);
        void Save(string databasePath);
    }
}
