namespace RtuAdmin.App
{
    public class PortConfigDialogFactory
    {
    }
}
