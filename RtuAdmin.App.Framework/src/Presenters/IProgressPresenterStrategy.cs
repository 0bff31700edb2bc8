/*
 * Decides whether a given progress presenter will close automatically and whether progress is
 * shown at all.
 */
namespace RtuAdmin.App.Framework.Presenters
{
    public interface IProgressPresenterStrategy
    {
        bool WillAutomaticallyClose(IProgressPresenter progressPresenter);
        bool ShowProgress();
    }
}
