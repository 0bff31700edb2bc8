/*
 * Relates context objects: yields the parents of focused objects and decides whether a selection
 * spreads between parent and child.
 */
using System.Collections.Generic;

namespace RtuAdmin.App.Framework.Context
{
    public interface IContextRelationship
    {
        IEnumerable<object> GetParentsOf(object[] objectsWithFocus);
        bool SelectIfParentSelected(ContextSelection selection);
        bool SelectIfChildSelected(ContextSelection selection);
    }
}
