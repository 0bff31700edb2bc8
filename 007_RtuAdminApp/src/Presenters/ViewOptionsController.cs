namespace RtuAdmin.App.Presenters
{
    public class ViewOptionsController
    {
    }
}
