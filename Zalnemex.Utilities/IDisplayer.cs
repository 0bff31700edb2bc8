namespace Zalnemex.Utilities
{
    /// <summary>
    /// Shows the progress, end and errors of a long job to the user.
    /// </summary>
    public interface IDisplayer
    {
        void ShowProgress(string message, int percent);
        void ShowFinished(string message);
        void ShowError(string message);
    }
}
