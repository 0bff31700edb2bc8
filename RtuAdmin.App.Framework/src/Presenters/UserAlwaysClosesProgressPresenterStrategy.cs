/*
 * Strategy that shows progress and never lets the presenter close on its own, so the user always
 * dismisses it.
 */
namespace RtuAdmin.App.Framework.Presenters
{
    public class UserAlwaysClosesProgressPresenterStrategy : IProgressPresenterStrategy
    {
        public bool WillAutomaticallyClose(IProgressPresenter progressPresenter)
        {
            return false;
        }

        public bool ShowProgress()
        {
            return true;
        }
    }
}
