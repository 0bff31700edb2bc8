/*
 * Gives one report file per instance: the file is created through the factory on first access and
 * the same IFile is returned afterwards.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Files;

namespace RtuAdmin.App.Uploading.ServiceReport
{
    public class ReportFile : IReportFile
    {
        private readonly IFactory<IFile> _factory;
        private IFile _file;


        public ReportFile(IFactory<IFile> factory)
        {
            _factory = factory;
        }


        public IFile File
        {
            get
            {
                // Caching matters because ServiceReportFileFactory picks a new unused name on
                // every Create.
                if (_file == null)
                {
                    _file = _factory.Create();
                }
                return _file;
            }
        }
    }
}
