/*
 * Strategy under which a progress presenter never closes on its own and shows no progress.
 */
namespace RtuAdmin.App.Framework.Presenters
{
    public class NullProgressPresenterStrategy : IProgressPresenterStrategy
    {
        public bool WillAutomaticallyClose(IProgressPresenter progressPresenter)
        {
            return false;
        }

        public bool ShowProgress()
        {
            return false;
        }
    }
}
