/*
 * Relates ports to pass-through models and to their owning RTU for context selection. Focused
 * ports report their RTUs as parents, selecting a pass-through selects its Ethernet and serial
 * ports, and child selection selects nothing.
 */
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;


namespace RtuAdmin.App.Context
{
    public class PortModel_PortPassThruModel_None_Relationships : ImplicitRelationshipBase<IPortModel>, IContextRelationship
    {
        public IEnumerable<object> GetParentsOf(object[] objectsWithFocus)
        {
            var ports = objectsWithFocus.Where(x => x is IPortModel).Cast<IPortModel>();
            // Ports with no Rtu are skipped, and an RTU shared by several focused ports is
            // returned once.
            return ports.Where(x => x.Rtu != null).Select(x => x.Rtu).Distinct().ToArray();
        }


        public bool SelectIfParentSelected(ContextSelection selection)
        {
            var selected = new List<IPortModel>();

            PortPassThruModel[] ppts = selection.GetSelected<PortPassThruModel>();
            foreach (var ppt in ppts)
            {
                // Adds two entries per pass-through, so three selected pass-throughs give six
                // ports before SelectDistinct.
                selected.Add(ppt.EthernetPort);
                selected.Add(ppt.SerialPort);
            }

            return SelectDistinct(selection, selected.Cast<IPortModel>());
        }


        public bool SelectIfChildSelected(ContextSelection selection)
        {
            return false;
        }
    }
}
