/*
 * A mutable holder that SelectFolderActivity fills with the chosen folder path.
 */
namespace RtuAdmin.App.Framework.Workflows.Activities
{
    public class SelectedFolder
    {
        public string Path { get; set; }
    }
}
