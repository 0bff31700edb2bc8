/*
 * Saving progress; Cancelled and Error share one value with CancelledOrError, so they cannot be
 * told apart.
 */
namespace RtuAdmin.App.Framework
{
    public enum SavingState
    {
        Unknown = 0,
        Idle = 1,
        Saving = 2,
        CancelledOrError = 3,
        NotSaving = Idle,
        Cancelled = CancelledOrError,
        Error = CancelledOrError,
        InSequence = 4
    }
}
