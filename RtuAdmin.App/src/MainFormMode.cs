/*
 * Project is an alias for ProjectView, both 0, so DictionaryView is 1 and CommsAnalyzer is 4.
 */
namespace RtuAdmin.App
{
    public enum MainFormMode
    {
        ProjectView,
        Project = ProjectView,
        DictionaryView,
        EventlogView,
        MapView,
        CommsAnalyzer
    }
}
