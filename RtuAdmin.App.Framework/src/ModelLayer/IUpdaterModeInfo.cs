/*
 * Eight optional TimeSpan updater settings, each with a configuration default and a
 * TimeSpanValidator range. Every range starts at one second, so zero is rejected, and every
 * default lies inside its range. The validators check each value on its own, so nothing requires a
 * typical time to stay at or below its matching limit.
 */
using System;
using System.Configuration;
using System.Xml.Serialization;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IUpdaterModeInfo
    {
        /// <summary>
        /// The limit and typical confirm-reboot values share the range 1 s to 10 min and the
        /// default 15 s.
        /// </summary>
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        [ConfigurationProperty("ConfirmRebootTimeLimit", IsRequired = false, DefaultValue = "00:00:15")]
        TimeSpan ConfirmRebootTimeLimit { get; set; }

        [ConfigurationProperty("ConfirmRebootTimeTypical", DefaultValue = "00:00:15", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        TimeSpan ConfirmRebootTimeTypical { get; set; }

        /// <summary>
        /// The upper bound here is one hour, unlike RebootTimeTypical and RunTimeTypical, which
        /// stop at ten minutes.
        /// </summary>
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        [ConfigurationProperty("FileDownloadTimeTypical", DefaultValue = "00:00:30", IsRequired = false)]
        TimeSpan FileDownloadTimeTypical { get; set; }

        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        [ConfigurationProperty("RebootTimeTypical", DefaultValue = "00:01:00", IsRequired = false)]
        TimeSpan RebootTimeTypical { get; set; }

        /// <summary>
        /// Defaults are a 10 min limit and a 3 min typical; RunTimeLimit defaults to 3 min against
        /// a 50 s typical.
        /// </summary>
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        [ConfigurationProperty("RunAndRebootTimeLimit", IsRequired = false, DefaultValue = "00:10:00")]
        TimeSpan RunAndRebootTimeLimit { get; set; }

        [ConfigurationProperty("RunAndRebootTimeTypical", DefaultValue = "00:03:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        TimeSpan RunAndRebootTimeTypical { get; set; }

        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        [ConfigurationProperty("RunTimeLimit", DefaultValue = "00:03:00", IsRequired = false)]
        TimeSpan RunTimeLimit { get; set; }

        [ConfigurationProperty("RunTimeTypical", DefaultValue = "00:00:50", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
        TimeSpan RunTimeTypical { get; set; }
    }
}
