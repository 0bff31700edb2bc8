/*
 * Describes how a CP30 device's updater behaves and how long its steps may take. Its values come
 * from three places: its own configuration properties, a mode object set through SetMode that
 * supplies most timings, and a protocol object set through SetProtocolBeingUsed that supplies
 * paths and download efficiency. Capability is recomputed by Update, which Cp30DeviceInfo calls
 * whenever its firmware version changes.
 */
using System;
using System.Configuration;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public class Cp30UpdaterInfo : ConfigurationSection, IProtocolDependentUpdaterInfo
    {
        /// <summary>
        /// Firmware versions below 21.50 use the first-generation updater: 21.49 gives V1Updater,
        /// while 21.50 or later gives checksum and feedback support.
        /// </summary>
        private readonly Version _earliestv2 = new Version(21, 50);
        private readonly UnknownVersion _unknownVersion = new UnknownVersion();
        private IUpdaterModeInfo _modeInfo;
        private IProtocolDependentUpdaterInfo _protocol;

        public Cp30UpdaterInfo()
        {
            // Starts with a protocol whose efficiency is zero, so FileDownloadTimeTypical returns
            // zero until a real protocol is set.
            _protocol = new NullProtocolInfo();
        }

        /// <summary>
        /// Set only by Update; before the first call it holds the enum's default value.
        /// </summary>
        public UpdaterCapability Capability { get; private set; }
        
        /// <summary>
        /// This and the other properties that forward to _modeInfo throw until SetMode has supplied
        /// a mode object.
        /// </summary>
        public TimeSpan ConfirmRebootTimeLimit
        {
            get { return _modeInfo.ConfirmRebootTimeLimit; }
            set { _modeInfo.ConfirmRebootTimeLimit = value; }
        }

        public TimeSpan ConfirmRebootTimeTypical
        {
            get { return _modeInfo.ConfirmRebootTimeTypical; }
            set { _modeInfo.ConfirmRebootTimeTypical = value; }
        }

        public TimeSpan FileDownloadTimeTypical
        {
            // Scaled by the active protocol's efficiency through GetProtocolTime rather than
            // returned as configured.
            get { return GetProtocolTime(_modeInfo.FileDownloadTimeTypical); }
        }

        /// <summary>
        /// Stored in this section itself, unlike the forwarded timings, with a default of 20
        /// minutes.
        /// </summary>
        [ConfigurationProperty("ProgressFeedbackDetectTimeLimit", DefaultValue = "00:20:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        public TimeSpan ProgressFeedbackDetectTimeLimit
        {
            get { return (TimeSpan)this["ProgressFeedbackDetectTimeLimit"]; }
            set { this["ProgressFeedbackDetectTimeLimit"] = value; }
        }

        public TimeSpan RebootTimeTypical
        {
            get { return _modeInfo.RebootTimeTypical; }
            set { _modeInfo.RebootTimeTypical = value; }
        }

        [ConfigurationProperty("RebootedFlagFilePath", DefaultValue = "/tmp/.restarted", IsRequired = false)]
        public string RebootedFlagFilePath
        {
            get { return (string) this["RebootedFlagFilePath"]; }
            set { this["RebootedFlagFilePath"] = value; }
        }

        public TimeSpan RunAndRebootTimeLimit
        {
            get { return _modeInfo.RunAndRebootTimeLimit; }
            set { _modeInfo.RunAndRebootTimeLimit = value; }
        }

        public TimeSpan RunAndRebootTimeTypical
        {
            get { return _modeInfo.RunAndRebootTimeTypical; }
            set { _modeInfo.RunAndRebootTimeTypical = value; }
        }

        public TimeSpan RunTimeLimit
        {
            get { return _modeInfo.RunTimeLimit; }
            set { _modeInfo.RunTimeLimit = value; }
        }

        public TimeSpan RunTimeTypical
        {
            get { return _modeInfo.RunTimeTypical; }
            set { _modeInfo.RunTimeTypical = value; }
        }

        [ConfigurationProperty("StartTimeLimit", DefaultValue = "00:01:00", IsRequired = false)]
        [TimeSpanValidator(MinValueString = "00:00:01", MaxValueString = "01:00:00")]
        public TimeSpan StartTimeLimit
        {
            get { return (TimeSpan) this["StartTimeLimit"]; }
            set { this["StartTimeLimit"] = value; }
        }

        /// <summary>
        /// Device-side paths used by the updater; the defaults apply when the configuration omits
        /// them.
        /// </summary>
        [ConfigurationProperty("UpdaterExecutablePath", DefaultValue = "/usr/kingfisher/sbin/update", IsRequired = false)]
        public string UpdaterExecutablePath
        {
            get { return (string) this["UpdaterExecutablePath"]; }
            set { this["UpdaterExecutablePath"] = value; }
        }

        [ConfigurationProperty("UpdaterFeedbackFilePath", DefaultValue = "/usr/kingfisher/var/update.txt", IsRequired = false)]
        public string UpdaterFeedbackFilePath
        {
            get { return (string) this["UpdaterFeedbackFilePath"]; }
            set { this["UpdaterFeedbackFilePath"] = value; }
        }

        public string DownloadUsrTgzTargetPath
        {
            get { return _protocol.DownloadUsrTgzTargetPath; }
            set { _protocol.DownloadUsrTgzTargetPath = value; }
        }

        /// <summary>
        /// Forwarded to the protocol; GetProtocolTime uses the protocol's efficiency.
        /// </summary>
        public double FileDownloadEfficiency
        {
            get { return _protocol.FileDownloadEfficiency; }
            set { _protocol.FileDownloadEfficiency = value; }
        }

        public string UpdaterAuditFilePath
        {
            get { return _protocol.UpdaterAuditFilePath; }
            set { _protocol.UpdaterAuditFilePath = value; }
        }

        public void SetMode(IUpdaterModeInfo modeInfo)
        {
            // Replaces the mode object outright, so every forwarded timing reads from the new mode
            // from then on.
            _modeInfo = modeInfo;
        }

        public void SetProtocolBeingUsed(IProtocolDependentUpdaterInfo protocol)
        {
            _protocol = protocol;
        }

        public void Update(Version firmwareVersion)
        {
            // Checked before the numeric comparison so an unknown version is never classed as V1
            // or later by its number.
            if (_unknownVersion.Equals(firmwareVersion))
            {
                Capability = UpdaterCapability.Unknown;
            }
            else if (firmwareVersion < _earliestv2)
            {
                Capability = UpdaterCapability.V1Updater;
            }
            else
            {
                // Both flags are combined, so callers test for each capability separately.
                Capability = UpdaterCapability.RequiresChecksumFile | UpdaterCapability.ProvidesFeedback;
            }
        }

        private TimeSpan GetProtocolTime(TimeSpan time)
        {
            // Multiplies the seconds by the efficiency factor: 30 seconds at an efficiency of 10
            // yields 300 seconds, and an efficiency of 0 yields zero.
            return TimeSpan.FromSeconds(_protocol.FileDownloadEfficiency*time.TotalSeconds);
        }
    }
}
