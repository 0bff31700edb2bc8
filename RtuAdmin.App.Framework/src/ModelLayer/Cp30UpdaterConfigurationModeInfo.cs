/*
 * Holds the CP30 updater's timing values as a .NET ConfigurationSection, so each can be set as an
 * attribute in the application's configuration file. Every value is a TimeSpan read from and
 * written to the section's property bag under its own attribute name. None is required: a missing
 * attribute falls back to its DefaultValue. Each value has a TimeSpanValidator range starting at
 * one second, with an upper bound of either ten minutes or one hour, and values outside that range
 * are rejected.
 */
using System;
using System.Configuration;

namespace RtuAdmin.App.Framework.ModelLayer
{
   public class Cp30UpdaterConfigurationModeInfo : ConfigurationSection, IUpdaterModeInfo
   {
      /// <summary>
      /// Range is 1 s to 10 min. If the attribute is absent, the value is 3 min.
      /// </summary>
      [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
      [ConfigurationProperty("ConfirmRebootTimeLimit", DefaultValue = "00:03:00", IsRequired = false)]
      public TimeSpan ConfirmRebootTimeLimit
      {
         get { return (TimeSpan) this["ConfirmRebootTimeLimit"]; }
         set { this["ConfirmRebootTimeLimit"] = value; }
      }

      [ConfigurationProperty("ConfirmRebootTimeTypical", DefaultValue = "00:02:00", IsRequired = false)]
      [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
      public TimeSpan ConfirmRebootTimeTypical
      {
         get { return (TimeSpan) this["ConfirmRebootTimeTypical"]; }
         set { this["ConfirmRebootTimeTypical"] = value; }
      }

      /// <summary>
      /// Accepts up to one hour, even though the default is only 5 s.
      /// </summary>
      [ConfigurationProperty("FileDownloadTimeTypical", DefaultValue = "00:00:05", IsRequired = false)]
      [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
      public TimeSpan FileDownloadTimeTypical
      {
         get { return (TimeSpan) this["FileDownloadTimeTypical"]; }
         set { this["FileDownloadTimeTypical"] = value; }
      }

      [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
      [ConfigurationProperty("RebootTimeTypical", DefaultValue = "00:02:00", IsRequired = false)]
      public TimeSpan RebootTimeTypical
      {
         get { return (TimeSpan) this["RebootTimeTypical"]; }
         set { this["RebootTimeTypical"] = value; }
      }

      /// <summary>
      /// The default limit of 7 min is larger than the matching typical value of 45 s; the upper
      /// bound for both is one hour.
      /// </summary>
      [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
      [ConfigurationProperty("RunAndRebootTimeLimit", DefaultValue = "00:07:00", IsRequired = false)]
      public TimeSpan RunAndRebootTimeLimit
      {
         get { return (TimeSpan) this["RunAndRebootTimeLimit"]; }
         set { this["RunAndRebootTimeLimit"] = value; }
      }

      [ConfigurationProperty("RunAndRebootTimeTypical", DefaultValue = "00:00:45", IsRequired = false)]
      [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
      public TimeSpan RunAndRebootTimeTypical
      {
         get { return (TimeSpan) this["RunAndRebootTimeTypical"]; }
         set { this["RunAndRebootTimeTypical"] = value; }
      }

      /// <summary>
      /// The default limit is 1 min 30 s, against a typical run of 15 s. The limit may go up to one
      /// hour, but RunTimeTypical is capped at 10 min.
      /// </summary>
      [ConfigurationProperty("RunTimeLimit", DefaultValue = "00:01:30", IsRequired = false)]
      [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
      public TimeSpan RunTimeLimit
      {
         get { return (TimeSpan) this["RunTimeLimit"]; }
         set { this["RunTimeLimit"] = value; }
      }

      [ConfigurationProperty("RunTimeTypical", DefaultValue = "00:00:15", IsRequired = false)]
      [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "00:10:00")]
      public TimeSpan RunTimeTypical
      {
         get { return (TimeSpan) this["RunTimeTypical"]; }
         set { this["RunTimeTypical"] = value; }
      }
   }
}
