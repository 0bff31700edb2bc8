/*
 * Selects RTU models from related selections: a selected legacy RTU selects its Model, and a
 * selected port selects its owning RTU. GetParentsOf returns no parents.
 */
using System.Collections.Generic;
using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.ModelLayer.Models;


namespace RtuAdmin.App.Context
{
    public class RtuModel_LegacyRtu_PortModel_Relationship : ImplicitRelationshipBase<IRtuModel>, IContextRelationship
    {
        public IEnumerable<object> GetParentsOf(object[] objectsWithFocus)
        {
            return new object[] {};
        }



        public bool SelectIfParentSelected(ContextSelection selection)
        {
            var matches = new List<IRtuModel>();
            // Takes the Model of each selected IRtu, with no null check, unlike the port case
            // below.
            matches.AddRange(GetPropertyFromSelected<IRtu>(selection, x => x.Model));
            return SelectDistinct(selection, matches);
        }


        public bool SelectIfChildSelected(ContextSelection selection)
        {
            var matches = new List<IRtuModel>();
            // Takes the owning RTU model of each selected port that has one.
            matches.AddRange(GetPropertyFromSelected<IPortModel>(selection, x => x.Rtu).Where(x => x != null));
            return SelectDistinct(selection, matches);
        }
    }
}
