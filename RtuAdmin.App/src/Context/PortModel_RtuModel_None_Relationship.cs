/*
 * Relates ports to their owning RTU model for context selection. Focused ports report their RTUs
 * as parents, a selected RTU model selects all of its ports, and child selection selects nothing.
 */
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;


namespace RtuAdmin.App.Context
{
    public class PortModel_RtuModel_None_Relationship : ImplicitRelationshipBase<IPortModel>, IContextRelationship
    {
        public IEnumerable<object> GetParentsOf(object[] objectsWithFocus)
        {
            var ports = objectsWithFocus.Where(x => x is IPortModel).Cast<IPortModel>();
            return ports.Where(x => x.Rtu != null).Select(x => x.Rtu).Distinct().ToArray();
        }


        public bool SelectIfParentSelected(ContextSelection selection)
        {
            var selected = new List<IPortModel>();

            IRtuModel[] rtus = selection.GetSelected<IRtuModel>();
            foreach (var rtu in rtus)
            {
                // Every port of each selected RTU model is gathered; RTUs with four and two ports
                // give six entries for SelectDistinct.
                selected.AddRange(rtu.Ports);
            }

            return SelectDistinct(selection, selected);
        }


        public bool SelectIfChildSelected(ContextSelection selection)
        {
            return false;
        }
    }
}
