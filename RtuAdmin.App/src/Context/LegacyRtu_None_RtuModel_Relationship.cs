/*
 * Selects legacy RTUs from their RTU models in a context selection, in the child-to-parent
 * direction only. GetParentsOf returns no parents, and parent selection selects nothing.
 */
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;


namespace RtuAdmin.App.Context
{
    public class LegacyRtu_None_RtuModel_Relationship : ImplicitRelationshipBase<IRtu>, IContextRelationship
    {
        public IEnumerable<object> GetParentsOf(object[] objectsWithFocus)
        {
            return new object[] {};
        }


        public bool SelectIfParentSelected(ContextSelection selection)
        {
            return false;
        }


        public bool SelectIfChildSelected(ContextSelection selection)
        {
            var matches = new List<IRtu>();
            var childModelIds = selection.GetSelected<IRtuModel>().ToLookup(x => x.Token);
            // Keeps only IRtu objects already selected whose Token matches a selected IRtuModel's.
            // With model tokens A and B and RTU tokens A and C, only the RTU with token A passes.
            matches.AddRange(selection.GetSelected<IRtu>().Where(x => childModelIds.Contains(x.Token)));
            return SelectDistinct(selection, matches);
        }
    }
}
