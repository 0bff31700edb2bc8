namespace RtuAdmin.App.Views
{
    /// <summary>
    /// Configuration of a module that its status dialog hands to the diagnostics control.
    /// </summary>
    public class ModConfigData
    {
    }
}
