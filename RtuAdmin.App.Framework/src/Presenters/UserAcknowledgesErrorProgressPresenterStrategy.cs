/*
 * Strategy under which the presenter closes by itself only when it has displayed no errors, so
 * after errors the user must dismiss it; progress is not shown.
 */
namespace RtuAdmin.App.Framework.Presenters
{
    public class UserAcknowledgesErrorProgressPresenterStrategy : IProgressPresenterStrategy
    {
        private readonly IProgressPresenter _presenter;

        public UserAcknowledgesErrorProgressPresenterStrategy(IProgressPresenter presenter)
        {
            _presenter = presenter;
        }

        public bool WillAutomaticallyClose(IProgressPresenter progressPresenter)
        {
            return !progressPresenter.ErrorsDisplayed;
        }

        public bool ShowProgress()
        {
            return false;
        }
    }
}
