/*
 * Schema step to 6.0.80 that moves each NTP server address from an NTP protocol's address
 * parameter into a route. It looks at every on-board Ethernet port (port number 1) on a processor
 * that has an NTP protocol. For each one it enables NTP on that port and deletes the old
 * parameter. A valid IP address then becomes a route to target 65534 on that processor. If that
 * processor already has a route to that target, no route is added and the report gets a warning
 * naming the RTUs that use it.
 */
using System.Data;
using System.Text;
using RtuAdmin.App.Framework;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.ErrorValidation;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Migration.Migrators
{
    public class Migrator060080MoveNtpServerAddressToNewRoute : IDatabaseMigrator
    {
        /// <summary>
        /// The target used both for the NTP routes created here and for detecting clashes with
        /// existing routes.
        /// </summary>
        public const int RtuAddressForRouteToNtpServer = 65534;

        private const int OnBoardEthernetPortNumber = 1;

        private readonly IReport _report;
        private readonly ILogger _logger;
        
        public Migrator060080MoveNtpServerAddressToNewRoute(IReport report, ILogger logger)
        {
            _report = report;
            _logger = logger.GetChild("060080");
        }

        public string Description
        {
            get { return "Transform existing NTP settings to have address in a route"; }
        }

        public SchemaVersion ToVersion
        {
            get { return new SchemaVersion(6, 0, 80); }
        }

        public void Migrate(SchemaVersion fromVersion, MigratingProjectConnection conn)
        {
            // First find all on-board Ethernet ports whose processor has an NTP protocol
            var rows = conn.GetRows(@"
select Port.PortID, Port.ProcessorId, Protocol.RTUID, Protocol.ProtocolID
  from Port inner join Protocol 
    on Port.ProcessorId = Protocol.ProcessorId
where 
    Protocol.ProtocolType = " + (int)RtuProtocolType.NTP + @"
and Port.PortNumber = " + OnBoardEthernetPortNumber);
            // The join gives one row per pairing of port and NTP protocol on a processor, so a
            // processor with two NTP protocols is handled twice.
            for (var i = 0; i < rows.Count; i++)
            {
                MigrateProcessorWithNtp(conn, rows[i]);
            }
        }

        private void MigrateProcessorWithNtp(MigratingProjectConnection conn, DataRow portAndProtocolRow)
        {
            var processorId = (int)portAndProtocolRow["ProcessorId"];
            var portId = (int)portAndProtocolRow["PortID"];

            // NTP is enabled on the port even when no route is created below.
            conn.EnableProtocolOnPort(RtuProtocolType.NTP, processorId, portId);

            var protocolId = (int)portAndProtocolRow["ProtocolID"];
            var address = conn.GetParameter("ProtocolParam", "address", protocolId);
            // The parameter is deleted whatever it holds, so an invalid or missing address is not
            // carried over.
            conn.DeleteParameter("ProtocolParam", "address", protocolId);

            var ipAddressValidation = new IPAddressValidation("");
            if (ipAddressValidation.IsValid(address))
            {
                // An empty string means no RTU on this processor uses target 65534 yet.
                var otherRtus = GetRtuNamesAlreadyUsingTarget(conn, processorId);
                if (otherRtus == "")
                {
                    var rtuId = (int)portAndProtocolRow["RTUID"];
                    var protocol = "" + (int)RtuProtocolType.NTP;
                    // The route port is written as the one-based slot, a colon, then the port
                    // number. For example, slot 2 gives "2:1".
                    var slot = conn.GetSlotNumberOneBased(processorId);
                    var slotColonPort = slot + ":" + OnBoardEthernetPortNumber;
                    conn.AddRoute(rtuId, RtuAddressForRouteToNtpServer, slotColonPort, address, protocol, processorId);
                    _logger.Debug(
                        "ProcessorId " + processorId +
                        " had NTP. Its old style 'address' parameter was deleted." +
                        " Its on-board Ethernet port (PortID " + portId +
                        ") had: NTP enabled; and an NTP route to (Target " + RtuAddressForRouteToNtpServer +
                        ", Address " + address + ") created");
                }
                else
                {
                    // otherRtus already starts with a space, so the message reads like "not
                    // completed for 10:Pump because".
                    _report.Warn(
                        "Automatic migration for Network Time Protocol was not completed for" + otherRtus +
                        " because it already has a route to Target " + RtuAddressForRouteToNtpServer +
                        ". You can complete the migration by adding a route with Network Time Protocol using any free Target address to your time server at " +
                        address + ".");
                }
            }
            else
            {
                _logger.Debug(
                    "ProcessorId " + processorId +
                    " had NTP, but no valid 'address' parameter." +
                    " Its old style 'address' parameter was deleted if present." +
                    " Its on-board Ethernet port (PortID " + portId +
                    ") had: NTP enabled; but no NTP route created");
            }
        }

        /// <summary>
        /// Lists the RTUs with a NetworkList entry on this processor at target 65534, as
        /// address:name pairs that each start with a space, for example " 5:North 7:South". It
        /// returns an empty string when there are none.
        /// </summary>
        public string GetRtuNamesAlreadyUsingTarget(MigratingProjectConnection conn, int processorId)
        {
            DataRowCollection rows = conn.GetRows(
@"
select RTUAddress, Name
  from RTU 
 where RTUID in
    (
        select RTUID from NetworkList
         where ProcessorId = " + processorId + @"
           and Target = " + RtuAddressForRouteToNtpServer + @"
    )");
            var sb = new StringBuilder();
            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                sb.Append(" " + row["RTUAddress"] + ":" + row["Name"]);
            }
            return sb.ToString();
        }
    }
}
