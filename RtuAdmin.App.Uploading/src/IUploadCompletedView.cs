/*
 * Declares the upload-completed dialog: a message, shown over a parent window, wired to a
 * listener, then closed.
 */
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Uploading
{
    public interface IUploadCompletedView
    {
        string Message { get; set; }
        void ShowView(IOwningWindow parent);
        void SetListeners(IViewListener uploadCompletedPresenter);
        void Close();
    }
}
