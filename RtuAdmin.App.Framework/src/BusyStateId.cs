/*
 * Busy states; Unknown is first, so it is the zero default.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public enum BusyStateId
    {
        Unknown,
        Idle,
        Busy,
        Downloading,
        Saving
    }
}
