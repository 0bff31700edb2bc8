/*
 * Links port pass-through models to their owning RTU and to the ports they join, for context
 * selection. GetParentsOf maps focused ports to their owning RTUs. The two Select methods build
 * candidate pass-through lists from selected RTUs or selected ports and pass them to the base
 * class's SelectDistinct.
 */
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Context
{
    public class PortPassThruModel_RtuModel_PortModel_Relationship : ImplicitRelationshipBase<IPortPassThruModel>,
        IContextRelationship
    {
        /// <summary>
        /// Non-port objects and ports with no RTU are dropped, and Distinct means two focused ports
        /// on one RTU yield that RTU once.
        /// </summary>
        public IEnumerable<object> GetParentsOf(object[] objectsWithFocus)
        {
            return
                objectsWithFocus.Where(x => x is IPortModel).Cast<IPortModel>()
                    .Where(x => x.Rtu != null)
                    .Select(x => x.Rtu).Distinct()
                    .ToArray();
        }

        /// <summary>
        /// Every pass-through of every selected RTU becomes a candidate; with no RTU selected the
        /// list stays empty.
        /// </summary>
        public bool SelectIfParentSelected(ContextSelection selection)
        {
            var candidates = new List<IPortPassThruModel>();
            IRtuModel[] rtus = selection.GetSelected<IRtuModel>();
            foreach (IRtuModel selectedRtu in rtus)
            {
                candidates.AddRange(selectedRtu.PortPassThrus.Cast<IPortPassThruModel>());
            }
            return SelectDistinct(selection, candidates);
        }

        /// <summary>
        /// A pass-through matches a selected port when either its Ethernet or serial port has the
        /// same token; ports without a unit are skipped.
        /// </summary>
        public bool SelectIfChildSelected(ContextSelection selection)
        {
            var candidates = new List<IPortPassThruModel>();
            IPortModel[] selectedPorts = selection.GetSelected<IPortModel>();
            foreach (IPortModel port in selectedPorts.Where(x => x.Rtu != null))
            {
                // A pass-through joining two selected ports is added once for each port, so the
                // candidates can hold duplicates.
                candidates.AddRange(
                    port.Rtu.PortPassThrus.Where(
                        x => x.EthernetPort.Token == port.Token || x.SerialPort.Token == port.Token).Cast
                        <IPortPassThruModel>());
            }
            return SelectDistinct(selection, candidates);
        }
    }
}
