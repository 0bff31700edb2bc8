/*
 * Configuration section holding firmware-mode updater timings, which Cp30UpdaterInfo reads once it
 * is passed to SetMode. Most settings come in Typical and Limit pairs, such as a run time of 50
 * seconds typical and 3 minutes limit. Each has a default and a validator range enforced by the
 * configuration system.
 */
using System;
using System.Configuration;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public class Cp30UpdaterFirmareModeInfo : ConfigurationSection, IUpdaterModeInfo
    {
        /// <summary>
        /// By default, confirming a reboot typically takes 15 seconds and is capped at one minute.
        /// </summary>
        [ConfigurationProperty("ConfirmRebootTimeLimit", DefaultValue = "00:01:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        public TimeSpan ConfirmRebootTimeLimit
        {
            get { return (TimeSpan) this["ConfirmRebootTimeLimit"]; }
            set { this["ConfirmRebootTimeLimit"] = value; }
        }

        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        [ConfigurationProperty("ConfirmRebootTimeTypical", DefaultValue = "00:00:15", IsRequired = false)]
        public TimeSpan ConfirmRebootTimeTypical
        {
            get { return (TimeSpan) this["ConfirmRebootTimeTypical"]; }
            set { this["ConfirmRebootTimeTypical"] = value; }
        }

        /// <summary>
        /// Callers of Cp30UpdaterInfo never see this value unscaled: its FileDownloadTimeTypical
        /// multiplies it by the active protocol's efficiency, so the 30-second default becomes 300
        /// seconds with an efficiency of 10.
        /// </summary>
        [ConfigurationProperty("FileDownloadTimeTypical", DefaultValue = "00:00:30", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        public TimeSpan FileDownloadTimeTypical
        {
            get { return (TimeSpan) this["FileDownloadTimeTypical"]; }
            set { this["FileDownloadTimeTypical"] = value; }
        }

        /// <summary>
        /// Same key name as in Cp30TimingInfo, but a separate section with its own default of 45
        /// seconds, so the two values are configured independently.
        /// </summary>
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        [ConfigurationProperty("RebootTimeTypical", DefaultValue = "00:00:45", IsRequired = false)]
        public TimeSpan RebootTimeTypical
        {
            get { return (TimeSpan) this["RebootTimeTypical"]; }
            set { this["RebootTimeTypical"] = value; }
        }

        /// <summary>
        /// Covers running the update and the reboot together; the defaults are 2 minutes typical
        /// and 10 minutes limit, and both may go up to an hour.
        /// </summary>
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        [ConfigurationProperty("RunAndRebootTimeLimit", DefaultValue = "00:10:00", IsRequired = false)]
        public TimeSpan RunAndRebootTimeLimit
        {
            get { return (TimeSpan) this["RunAndRebootTimeLimit"]; }
            set { this["RunAndRebootTimeLimit"] = value; }
        }

        [ConfigurationProperty("RunAndRebootTimeTypical", DefaultValue = "00:02:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        public TimeSpan RunAndRebootTimeTypical
        {
            get { return (TimeSpan) this["RunAndRebootTimeTypical"]; }
            set { this["RunAndRebootTimeTypical"] = value; }
        }

        /// <summary>
        /// The Limit ranges reach one hour, while RunTimeTypical is capped at ten minutes.
        /// </summary>
        [ConfigurationProperty("RunTimeLimit", DefaultValue = "00:03:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        public TimeSpan RunTimeLimit
        {
            get { return (TimeSpan) this["RunTimeLimit"]; }
            set { this["RunTimeLimit"] = value; }
        }

        [ConfigurationProperty("RunTimeTypical", DefaultValue = "00:00:50", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        public TimeSpan RunTimeTypical
        {
            get { return (TimeSpan) this["RunTimeTypical"]; }
            set { this["RunTimeTypical"] = value; }
        }
    }
}
