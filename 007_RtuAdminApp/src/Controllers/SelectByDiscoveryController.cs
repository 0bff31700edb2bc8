namespace RtuAdmin.App.Controllers
{
    public class SelectByDiscoveryController
    {
    }
}
