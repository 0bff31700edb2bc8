/*
 * Policies for a transfer when the link drops; Fail and None share FailsOnLinkFailure's value and
 * Tolerant shares IgnoreLinkFailure's.
 */
namespace RtuAdmin.App.Framework.DataChannels.TransactionChannels.FileTransfers
{
    public enum ConnectionLostTolerance
    {
        Unknown,
        FailsOnLinkFailure,
        IgnoreLinkFailure,

        Fail = FailsOnLinkFailure,
        None = FailsOnLinkFailure,
        Tolerant = IgnoreLinkFailure,
        Unexpected,
        Forbidden,
        RepeatTransaction,
        SupportForResume,
        SupportInTransactionOnly
    }
}
