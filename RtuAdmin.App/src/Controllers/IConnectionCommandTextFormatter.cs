/*
 * Contract that builds tooltip text from an ftaSelected flag, and hint text from that flag plus
 * canExecute.
 */
namespace RtuAdmin.App.Controllers
{
    public interface IConnectionCommandTextFormatter
    {
        string GetToolTipText(bool ftaSelected);
        string GetHintText(bool ftaSelected, bool canExecute);
    }
}
