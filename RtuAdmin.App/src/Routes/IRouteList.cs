/*
 * Returns the routes for one processor id as an IEnumerable of Route.
 */
using System.Collections.Generic;

namespace RtuAdmin.App.Routes
{
    public interface IRouteList
    {
        IEnumerable<Route> GetRoutesFor(int processorId);
    }
}
