/*
 * Wraps one protocol row of a project as a Device, using the project's protocol device and
 * parameter tables and its own key column names. ProcessorId and Type read and write columns of
 * that row directly. Type rejects Unknown, GetIsHelper classifies a type by its numeric code, and
 * the model-update and parameter hooks do nothing.
 */
using System.Data;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Components;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.Framework.Protocols;

namespace RtuAdmin.App.Protocols
{
    public class Protocol : Device, IProtocol
    {
        /// <summary>
        /// Type codes at or above this value are helper protocols; 100000 counts as a helper, while
        /// 99999 does not.
        /// </summary>
        private const int HelperProtocolTypeStart = 100000;

        public Protocol(ToolboxProject project, DataRow devRow, ILogger logger, IProtocolModel model)
            : base(project.Protocols.DeviceTable, project.Protocols.ParamTable, devRow, logger)
        {
            Model = model;
            Project = project;
            IdName = "ProtocolId";
            ParentIdName = "RTUID";
            // With no number or name columns, only the id and parent RTU id identify the row.
            NumberName = null;
            NameName = null;
        }

        public IProtocolModel Model { get; private set; }

        public int ProcessorId
        {
            // Unboxing throws if the column holds DBNull, so the row needs a value before this is
            // read.
            get { return (int) DeviceRow["ProcessorId"]; }
            set { DeviceRow["ProcessorId"] = value; }
        }

        public RtuProtocolType Type
        {
            get { return (RtuProtocolType) DeviceRow["ProtocolType"]; }
            set
            {
                // Unknown is never stored; the row keeps its previous type.
                if (value == RtuProtocolType.Unknown)
                    throw new RtuAdminException();
                DeviceRow["ProtocolType"] = (int) value;
            }
        }

        public override void UpdateModel()
        {
        }

        public static bool GetIsHelper(RtuProtocolType protocolType)
        {
            return (int)protocolType >= HelperProtocolTypeStart;
        }

        protected override void OnParamSet(string paramName, object value)
        {
        }
    }
}
