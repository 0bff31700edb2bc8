/*
 * Relates an RTU to its pass-throughs in one direction only. It reports no parents and never
 * selects from a selected parent, while a selected pass-through leads to its RTU.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Context
{
    public class RtuModel_None_PortPassThruModel_Relationship : ImplicitRelationshipBase<IRtuModel>,
        IContextRelationship
    {
        public IEnumerable<object> GetParentsOf(object[] objectsWithFocus)
        {
            return new object[0];
        }

        public bool SelectIfParentSelected(ContextSelection selection)
        {
            return false;
        }

        public bool SelectIfChildSelected(ContextSelection selection)
        {
            var candidates = new List<IRtuModel>();
            // The candidates are the Rtu values of the selected pass-throughs, read through the
            // base helper.
            candidates.AddRange(GetPropertyFromSelected<PortPassThruModel>(selection,
                x => x.Rtu));

            return SelectDistinct(selection, candidates);
        }
    }
}
