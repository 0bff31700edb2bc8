/*
 * Configuration section supplying the timing limits used when talking to and rebooting a CP30
 * device. Each setting is a TimeSpan stored under its own key. It falls back to the listed default
 * when the configuration omits it and must lie within its validator's range.
 */
using System;
using System.Configuration;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public class Cp30TimingInfo : ConfigurationSection, IDeviceTimingInfo
    {
        /// <summary>
        /// The only setting whose minimum is zero, so the delay can be switched off; the default is
        /// 0.3 seconds.
        /// </summary>
        [TimeSpanValidator(MinValueString = "00:00:00", MaxValueString = "00:01:00")]
        [ConfigurationProperty("MinimumDelayBetweenTransactions", DefaultValue = "00:00:00.3", IsRequired = false)]
        public TimeSpan MinimumDelayBetweenTransactions
        {
            // The indexer returns the stored object or the default, so the cast to TimeSpan relies
            // on the key matching the ConfigurationProperty name exactly.
            get { return (TimeSpan) this["MinimumDelayBetweenTransactions"]; }
            set { this["MinimumDelayBetweenTransactions"] = value; }
        }

        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        [ConfigurationProperty("RebootMinimumTime", DefaultValue = "00:00:50", IsRequired = false)]
        public TimeSpan RebootMinimumTime
        {
            get { return (TimeSpan) this["RebootMinimumTime"]; }
            set { this["RebootMinimumTime"] = value; }
        }

        /// <summary>
        /// The defaults pair with RebootTimeTypical: a reboot typically takes one minute here and
        /// is allowed up to three.
        /// </summary>
        [ConfigurationProperty("RebootTimeLimit", DefaultValue = "00:03:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        public TimeSpan RebootTimeLimit
        {
            get { return (TimeSpan) this["RebootTimeLimit"]; }
            set { this["RebootTimeLimit"] = value; }
        }

        [ConfigurationProperty("RebootTimeTypical", DefaultValue = "00:01:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        public TimeSpan RebootTimeTypical
        {
            get { return (TimeSpan) this["RebootTimeTypical"]; }
            set { this["RebootTimeTypical"] = value; }
        }

        [ConfigurationProperty("SendCommandToRtuTimeLimit", DefaultValue = "00:01:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        public TimeSpan SendCommandToRtuTimeLimit
        {
            get { return (TimeSpan) this["SendCommandToRtuTimeLimit"]; }
            set { this["SendCommandToRtuTimeLimit"] = value; }
        }

        /// <summary>
        /// Defaults to one minute, within a range of one second to ten minutes.
        /// </summary>
        [ConfigurationProperty("StartRebootingTimeLimit", DefaultValue = "00:01:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        public TimeSpan StartRebootingTimeLimit
        {
            get { return (TimeSpan) this["StartRebootingTimeLimit"]; }
            set { this["StartRebootingTimeLimit"] = value; }
        }
    }
}
