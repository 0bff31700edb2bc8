/*
 * Forwards both upload command properties to an inner upload service chosen later through
 * SetTarget. SetTarget must be called before either property is read, because both read through
 * _inner.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Binding;


namespace RtuAdmin.App.Upload
{
    public class UploadServiceConduit : IUploadService
    {
        private IUploadService _inner;

        public IWinformCommand UploadConfigurationCommand => _inner.UploadConfigurationCommand;
        public IWinformCommand UploadServiceReportCommand => _inner.UploadServiceReportCommand;

        public void SetTarget(IUploadService inner)
        {
            _inner = inner;
        }
    }
}
