namespace RtuAdmin.App.Migration
{
    /// <summary>
    /// A route target reached through one of the RTU's ports.
    /// </summary>
    public class GatewayTarget
    {
        public enum RouteTypeOptions
        {
            // The direct route type of NetworkList.RouteType: the target is reached at the
            // route's address through its "slot:port" port, and the route list writes its
            // address and protocols.
            Via = 1
        }
    }
}
