/*
 * Immutable pair of a file name and its description, both set once in the constructor.
 */
namespace RtuAdmin.App.Downloading.IoC
{
    public class DownloadFile
    {
        public DownloadFile(string fileName, string description)
        {
            FileName = fileName;
            Description = description;
        }

        public string FileName { get; private set; }

        public string Description { get; private set; }
    }
}
