/*
 * Holds the rules for capture files: when a new file starts, how many old files are kept, which
 * columns are written and how raw message bytes are laid out. Every value starts at its field
 * default; Load overwrites the values from the application's Settings.Default, and Store writes
 * them back and saves. Both methods log and swallow any exception instead of throwing, so the
 * caller never sees a failure. The copy constructor copies every field into a new instance, and
 * each field is a value type or an immutable string, so later changes to the copy leave the source
 * unchanged.
 */
using System;
using System.Windows.Forms;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Properties;

namespace RtuAdmin.App.Capture
{
    public class CaptureFileRules
    {
        /// <summary>
        /// Used only to report exceptions caught in Load and Store.
        /// </summary>
        private readonly ILogger _logger;

        public CaptureFileRules(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Chains to the logger constructor first, then copies all eighteen fields from other.
        /// </summary>
        public CaptureFileRules(CaptureFileRules other, ILogger logger) : this(logger)
        {
            EnableCapture = other.EnableCapture;
            HoursPerFile = other.HoursPerFile;
            MinutesPerFile = other.MinutesPerFile;
            TimeMode = other.TimeMode;
            FilesToKeep = other.FilesToKeep;
            KeepAllFiles = other.KeepAllFiles;

            Columns = other.Columns;
            HexSpacing = other.HexSpacing;
            AlphaSpacing = other.AlphaSpacing;
            MessageFormatMode = other.MessageFormatMode;
            BytesPerLine = other.BytesPerLine;
            UseHexSpacing = other.UseHexSpacing;
            LowercaseHex = other.LowercaseHex;
            OffsetFormat = other.OffsetFormat;

            ShowAllRawDataLines = other.ShowAllRawDataLines;
            PaddingLeftRight = other.PaddingLeftRight;
            PaddingTopBottom = other.PaddingTopBottom;
            BaseFilePath = other.BaseFilePath;
        }

        /// <summary>
        /// When KeepAllFiles is set, returns Int32.MaxValue as an effectively unbounded count and
        /// ignores FilesToKeep. Otherwise returns FilesToKeep, so KeepAllFiles false with
        /// FilesToKeep 10 gives 10.
        /// </summary>
        public int NumFilesToKeep
        {
            get
            {
                if (KeepAllFiles)
                {
                    return Int32.MaxValue;
                }
                return FilesToKeep;
            }
        }

        /// <summary>
        /// Each member is a distinct power of two, so several columns can be combined into the
        /// single int held in Columns.
        /// </summary>
        public enum Column
        {
            LineNo = 0x01,
            Date = 0x02,
            Time = 0x04,
            Source = 0x08,
            Target = 0x0010,
            Direction = 0x0020,
            Protocol = 0x0040,
            Remarks = 0x0080,
            Message = 0x0100,
            Offset = 0x0200,
            Hexadecimal = 0x0400,
            Alphanumeric = 0x0800
        }

        /// <summary>
        /// Store writes these as ints and Load casts them back, so renumbering members changes the
        /// meaning of values already saved.
        /// </summary>
        public enum FormatMode
        {
            None = 0,
            Comma = 1,
            Tab = 2,
            NewLine = 3,
            CommaAndNewLine = 4,
            TabAndNewLine = 5,
        }

        public enum NumberFormat
        {
            Decimal,
            Hexadecimal
        }

        /// <summary>
        /// Each member's value equals the number of bytes it names.
        /// </summary>
        public enum Spacing
        {
            SpaceAfter1Byte = 1,
            SpaceAfter2Bytes = 2,
            SpaceAfter4Bytes = 4,
            SpaceAfter8Bytes = 8,
            SpaceAfter16Bytes = 16
        }

        /// <summary>
        /// The members have the implicit values 0, 1 and 2, and they are saved as those ints, so
        /// their order must stay fixed.
        /// </summary>
        public enum TimeModeEnum
        {
            INFINITE,
            MINUTES,
            HOURS
        }

        public bool EnableCapture;

        public CaptureFileRules.NumberFormat OffsetFormat;

        public bool ShowAllRawDataLines = true;

        public int PaddingTopBottom;

        public TimeModeEnum TimeMode;

        public bool LowercaseHex = true;

        public bool UseHexSpacing;

        /// <summary>
        /// By default this is a "capture" folder under the executable's directory, joined with a
        /// backslash.
        /// </summary>
        public string BaseFilePath = Application.StartupPath + "\\capture";

        public int BytesPerLine = 16;

        /// <summary>
        /// 0xfe4 sets Time, Direction, Protocol, Remarks, Message, Offset, Hexadecimal and
        /// Alphanumeric, and leaves LineNo, Date, Source and Target off.
        /// </summary>
        public int Columns = 0xfe4;

        public int FilesToKeep = 10;

        public int HexSpacing = 4;

        public int AlphaSpacing = 8;

        public int HoursPerFile = 1;

        public bool KeepAllFiles = true;

        public FormatMode MessageFormatMode = FormatMode.CommaAndNewLine;

        public int MinutesPerFile = 60;

        public int PaddingLeftRight = 5;

        /// <summary>
        /// Reads only the count that matches the mode. MINUTES with MinutesPerFile 60 and HOURS
        /// with HoursPerFile 1 both give one hour.
        /// </summary>
        public TimeSpan GetFileDuration()
        {
            switch (TimeMode)
            {
                case TimeModeEnum.MINUTES:
                    return TimeSpan.FromMinutes(MinutesPerFile);
                case TimeModeEnum.HOURS:
                    return TimeSpan.FromHours(HoursPerFile);
                // An out-of-range value cast in by Load also lands here, so it means files that
                // never roll over.
                case TimeModeEnum.INFINITE:
                default:
                    return TimeSpan.MaxValue;
            }
        }

        /// <summary>
        /// Assigns the fields in order. If a read throws partway through, the earlier fields keep
        /// their loaded values and the later ones keep their old values.
        /// </summary>
        public void Load()
        {
            try
            {
                BaseFilePath = Settings.Default.CaptureFileDirectory;
                EnableCapture = Settings.Default.CaptureFileEnabled;
                HoursPerFile = Settings.Default.CaptureFileHours;
                KeepAllFiles = Settings.Default.CaptureFileKeepAll;
                FilesToKeep = Settings.Default.CaptureFileKeepNumFiles;
                MinutesPerFile = Settings.Default.CaptureFileMinutes;
                // Casting an int to an enum does not check the range, so an unknown stored number
                // becomes an enum value that no member names.
                TimeMode = (TimeModeEnum) Settings.Default.CaptureFileTimeMode;

                Columns = Settings.Default.CaptureColumns;
                MessageFormatMode = (FormatMode) Settings.Default.CaptureMessageFormatMode;
                BytesPerLine = Settings.Default.CaptureBytesPerLine;
                HexSpacing = Settings.Default.CaptureHexSpacing;
                AlphaSpacing = Settings.Default.CaptureAlphaSpacing;
                UseHexSpacing = Settings.Default.CaptureUseHexSpacing;
                LowercaseHex = Settings.Default.CaptureLowercaseHex;
                OffsetFormat = (NumberFormat) Settings.Default.CaptureOffsetFormat;
                ShowAllRawDataLines = Settings.Default.CaptureShowAllRawDataLines;

                PaddingLeftRight = Settings.Default.CapturePaddingLeftRight;
                PaddingTopBottom = Settings.Default.CapturePaddingTopBottom;
            }
            catch (Exception exception)
            {
                _logger.ErrorException("Exception while loading capture file rules. Exception discarded.", exception);
            }
        }

        /// <summary>
        /// Copies each field into Settings.Default before Save persists them. An exception before
        /// Save leaves some settings changed in memory but not written.
        /// </summary>
        public void Store()
        {
            try
            {
                Settings.Default.CaptureFileDirectory = BaseFilePath;
                Settings.Default.CaptureFileEnabled = EnableCapture;
                Settings.Default.CaptureFileHours = HoursPerFile;
                Settings.Default.CaptureFileKeepAll = KeepAllFiles;
                Settings.Default.CaptureFileKeepNumFiles = FilesToKeep;
                Settings.Default.CaptureFileMinutes = MinutesPerFile;
                Settings.Default.CaptureFileTimeMode = (int) TimeMode;

                Settings.Default.CaptureColumns = Columns;
                Settings.Default.CaptureMessageFormatMode = (int) MessageFormatMode;
                Settings.Default.CaptureBytesPerLine = BytesPerLine;
                Settings.Default.CaptureHexSpacing = HexSpacing;
                Settings.Default.CaptureAlphaSpacing = AlphaSpacing;
                Settings.Default.CaptureUseHexSpacing = UseHexSpacing;
                Settings.Default.CaptureLowercaseHex = LowercaseHex;
                Settings.Default.CaptureOffsetFormat = (int) OffsetFormat;
                Settings.Default.CaptureShowAllRawDataLines = ShowAllRawDataLines;
                Settings.Default.CapturePaddingLeftRight = PaddingLeftRight;
                Settings.Default.CapturePaddingTopBottom = PaddingTopBottom;
                Settings.Default.Save();
            }
            catch (Exception exception)
            {
                _logger.ErrorException("Exception while storing settings.", exception);
            }
        }
    }
}
