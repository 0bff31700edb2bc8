/*
 * Whether updater feedback was detected; Unknown is the zero default.
 */
namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    public enum UpdaterDiscoveryOutcome
    {
        Unknown,
        NoFeedbackDetected,
        FeedbackDetected
    }
}
