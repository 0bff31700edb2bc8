/*
 * Progress presenter that reports whether errors are displayed and can be closed.
 */
namespace RtuAdmin.App.Framework.Presenters
{
    public interface IProgressPresenter
    {
        bool ErrorsDisplayed { get; }
        void Close();
    }
}
