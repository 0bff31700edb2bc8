/*
 * Six read-write TimeSpan timing values; unlike IUpdaterModeInfo, no validator or default
 * attribute bounds them here.
 */
using System;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IDeviceTimingInfo
    {
        TimeSpan MinimumDelayBetweenTransactions { get; set; }

        TimeSpan RebootMinimumTime { get; set; }

        TimeSpan RebootTimeLimit { get; set; }

        TimeSpan RebootTimeTypical { get; set; }

        TimeSpan SendCommandToRtuTimeLimit { get; set; }

        TimeSpan StartRebootingTimeLimit { get; set; }
    }
}
