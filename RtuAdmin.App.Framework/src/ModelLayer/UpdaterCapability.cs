/*
 * Bit flags; None and Unknown share 0, so V1Updater | ProvidesFeedback is 5.
 */
using System;

namespace RtuAdmin.App.Framework.ModelLayer
{
    [Flags]
    public enum UpdaterCapability
    {
        None = 0,
        Unknown = 0,
        V1Updater = 1 << 0,
        RequiresChecksumFile = 1 << 1,
        ProvidesFeedback = 1 << 2,
        SupportsAutoRestart = 1 << 3
    }
}
