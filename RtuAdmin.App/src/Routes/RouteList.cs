/*
 * Builds and writes the routes text file for one processor of an RTU. WriteConfigFile gets the
 * text from MakeConfigText, which writes a header and then one block per route returned by
 * GetRoutesFor. AppendRoute turns each route into "route[target:cost].key = value" lines. Direct
 * routes have their port rewritten from the RTU's ports and modules, indirect routes get a via
 * line, and DNP routes get extra authentication lines. Failures come back as the exception message
 * returned by WriteConfigFile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using RtuAdmin.App.Download;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Ports;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Routes
{
    public class RouteList : IRouteList
    {
        private const int DnpProtocolId = 8;

        private readonly ILogger _logger;
        private readonly ToolboxProject _project;
        private readonly Rtu _rtu;

        public RouteList(IProject project, Rtu rtu, ILogger logger)
        {
            // The cast requires the project to be a ToolboxProject, whose network-list table Table
            // reads.
            _project = (ToolboxProject) project;
            _rtu = rtu;
            _logger = logger;
        }

        private DataTable Table => _project.Database.TblNetworkList;

        /// <summary>
        /// Returns null on success, or when there is no text to write. Otherwise it returns the
        /// message of the exception caught while building or writing the file. The file is named
        /// routes.txt inside the directory given by Downloader.MakeRtunetPath.
        /// </summary>
        public string WriteConfigFile(int processorId)
        {
            var destinationDir = Downloader.MakeRtunetPath(_rtu);
            try
            {
                var txt = MakeConfigText(processorId);
                if (txt != null)
                {
                    destinationDir += @"\routes.txt";
                    File.WriteAllText(destinationDir, txt);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception thrown while writing route list.", ex);
                return ex.Message;
            }
            return null;
        }

        private string MakeConfigText(int processorId)
        {
            // Without an RTU there is nothing to write; WriteConfigFile treats the null as success
            // and writes no file.
            if (_rtu == null)
            {
                return null;
            }
            StringBuilder stringBuilder = new StringBuilder();
            var line = "# routing.txt\n";
            stringBuilder.Append(line);
            // The creation stamp uses the local clock and the current culture's short date and
            // time formats.
            line = "#Created: " + DateTime.Now.ToShortDateString() + " " +
                   DateTime.Now.ToShortTimeString();
            stringBuilder.Append(line + "\n");
            line = "#RTU Name: " + _rtu.Name;
            stringBuilder.Append(line + "\n");
            stringBuilder.Append("\n");
            var routes = GetRoutesFor(processorId);
            foreach (var route in routes)
            {
                AppendRoute(processorId, route, stringBuilder);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Wraps every table row as a Route and keeps those whose RtuId and ProcessorId match this
        /// RTU and the given processor, in table order.
        /// </summary>
        public IEnumerable<Route> GetRoutesFor(int processorId)
        {
            var routesForThisProcessor = new List<Route>();
            foreach (DataRow row in Table.Rows)
            {
                // Deleted rows are skipped because reading fields of a deleted DataRow throws.
                if (row.RowState != DataRowState.Deleted)
                {
                    var route = new Route(_project, row, _logger);
                    var rtuId = route.RtuId;
                    var routeProcId = route.ProcessorId;
                    if (rtuId == _rtu.Id && routeProcId == processorId)
                    {
                        routesForThisProcessor.Add(route);
                    }
                }
            }
            return routesForThisProcessor;
        }

        private void AppendRoute(int processorId, Route route, StringBuilder builder)
        {
            var sysId = route.System;
            // System is written as at least two upper-case hex digits: 5 becomes "05" and 26
            // becomes "1A".
            var sysIdStr = sysId.ToString("X");
            if (sysIdStr.Length == 1)
            {
                sysIdStr = "0" + sysIdStr;
            }
            var target = route.Target;
            var port = route.Port;
            var retries = route.Retries;
            var timeout = route.Timeout;
            var address = route.Address;
            var protocols = route.ProtocolStr;
            var cost = route.Cost;
            var dnpEnabled = route.DnpAuthenticationEnabled;
            var dnpKeyTimeout = route.DnpAuthenticationKeyTimeout;
            var dnpResponseTimeout = route.DnpAuthenticationResponseTimeout;
            var dnpAuthenticationKey = route.DnpAuthenticationKey;
            var isDnp = Array.IndexOf(route.SelectedProtocols, DnpProtocolId) >= 0;

            // Every key in the block shares this prefix; target 3 with cost 10 gives
            // "route[3:10].".
            string txt = "route[" + target + ":" + cost + "].";
            {
                var line = txt + "system = " + sysIdStr;
                builder.Append(line + "\n");
            }
            {
                var line = txt + "type = ";
                // DNP routes write the type bits in hex instead of a word. For example, a stored
                // 0x81 reads as 0xC1. With DNP as the only protocol and PermitUdp set, (0xC1 - 1)
                // & ~0x40 = 0x80 gives "80"; otherwise 0xC1 - 1 gives "C0".
                if (isDnp)
                {
                    if (route.SelectedProtocols.Length == 1 && (route.RouteType & Route.PermitUdp) != 0)
                    {
                        line += ((route.RouteType - (int) Route.Type.Direct) & ~Route.PermitTcp).ToString("X");
                    }
                    else
                    {
                        line += ((route.RouteType - (int) Route.Type.Direct)).ToString("X");
                    }
                }
                else
                {
                    // Non-DNP routes write the type as a word, so Unknown (0) and Indirect (2)
                    // both print "indirect".
                    line += ((route.RouteType & Route.TypeMask) == (int)Route.Type.Direct) ? "direct" : "indirect";
                }
                builder.Append(line + "\n");
            }
            // For direct routes the Port text is "slot:location"; without a colon, no port line is
            // written.
            if ((route.RouteType & Route.TypeMask) == (int)Route.Type.Direct)
            {
                var ind = port.IndexOf(':');
                if (ind != -1)
                {
                    var slotNo = Convert.ToInt32(port.Substring(0, ind));
                    var portModuleLocation = port.Substring(ind + 1);
                    var myPorts = _rtu.GetPorts(_rtu.RedundLevel);
                    foreach (var unknownPort in myPorts)
                    {
                        // Port slot numbers are zero-based while the slot in the route's port text
                        // is one-based, hence the +1.
                        var pSlotNo = unknownPort.GetSlotNumber() + 1;
                        var pPos = unknownPort.LocationOnModule;
                        if (pSlotNo == slotNo && pPos == portModuleLocation)
                        {
                            // When the matching port is not an RTU, Virtual or VirtualX port, the
                            // address is written as 0.0.0.0.
                            if (unknownPort.Category != PortCategory.RTU &&
                                unknownPort.Category != PortCategory.Virtual &&
                                unknownPort.Category != PortCategory.VirtualX)
                            {
                                address = "0.0.0.0";
                            }
                        }
                    }
                    // Finds the one-based slot of the module whose ComponentID equals processorId;
                    // the value stays -1 when no module matches.
                    var procSlotNo = -1;
                    var rtuModuleTable = _rtu.GetModuleDataTable();
                    foreach (DataRow rtuModuleRow in rtuModuleTable.Rows)
                    {
                        var mComponentId = (int)rtuModuleRow["ComponentID"];
                        if (processorId == mComponentId)
                        {
                            var mSlotNo = Convert.ToInt32(rtuModuleRow["SlotNumber"]);
                            procSlotNo = mSlotNo + 1;
                            break;
                        }
                    }
                    // A port on the processor's own slot is written as slot 0. For example, a
                    // processor at SlotNumber 1 gives procSlotNo 2, so port "2:1" is written as
                    // "port = 0:1".
                    if (slotNo == procSlotNo)
                    {
                        slotNo = 0;
                    }
                    {
                        var line = txt + "port = " + slotNo + ":" + portModuleLocation;
                        builder.Append(line + "\n");
                    }
                }
            }
            else
            {
                {
                    // Indirect routes write the Port text unchanged as the via target.
                    var line = txt + "via = " + port;
                    builder.Append(line + "\n");
                }
            }
            {
                // For DNP routes Retries reports 0, so this line reads "retries = 0".
                var line = txt + "retries = " + retries;
                builder.Append(line + "\n");
            }
            {
                var line = txt + "timeout = " + timeout;
                builder.Append(line + "\n");
            }
            // The address and protocol list are written only for direct routes.
            if ((route.RouteType & Route.TypeMask) == (int)Route.Type.Direct)
            {
                string line = txt + "address = " + address + "\n";
                builder.Append(line);
                line = txt + "protocols = " + protocols + "\n";
                builder.Append(line);
            }
            // The enable line is written for every DNP route. The key, in double quotes, and the
            // two timeouts follow only when authentication is enabled.
            if (isDnp)
            {
                string line = txt + "dnpAuthenticationEnabled = " + (dnpEnabled ? 1 : 0) + "\n";
                builder.Append(line);
                if (dnpEnabled)
                {
                    line = txt + "dnpAuthenticationKey = \"" + dnpAuthenticationKey + "\"\n";
                    builder.Append(line);
                    line = txt + "dnpAuthenticationKeyTimeout = " + dnpKeyTimeout + "\n";
                    builder.Append(line);
                    line = txt + "dnpAuthenticationResponseTimeout = " + dnpResponseTimeout + "\n";
                    builder.Append(line);
                }
            }
            builder.Append("\n");
        }
    }
}
