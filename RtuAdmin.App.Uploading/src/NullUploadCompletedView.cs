/*
 * A view that shows nothing: each method is empty and Message only stores its value, so calls on
 * it have no visible effect.
 */
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Uploading
{
    internal class NullUploadCompletedView : IUploadCompletedView
    {
        public string Message { get; set; }

        public void ShowView(IOwningWindow parent)
        {
        }

        public void SetListeners(IViewListener uploadCompletedPresenter)
        {
        }

        public void Close()
        {
        }
    }
}
