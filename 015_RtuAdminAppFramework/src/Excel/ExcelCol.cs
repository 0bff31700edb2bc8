namespace RtuAdmin.App.Framework.Excel
{
    /// <summary>
    /// The numeric values double as column positions in the import sheet, so renumbering breaks
    /// existing spreadsheets.
    /// </summary>
    public enum ExcelCol
    {
        /// <summary>
        /// -1 marks a header that matched no known column.
        /// </summary>
        UNKNOWN = -1,
        SYMBOLNAME = 0,
        COMMENT = 1,
        SYMBOLTYPE = 2,
        SCOPE = 3,
        STRINGSIZE = 4,
        ATTRIBUTE = 5,
        DIRECTION = 6,
        GROUP = 7,
        RETAIN = 8,
        INITIALVALUE = 9,
        ARRAY = 10,
        ALIAS = 11,
        LIBRARY = 12,
        IOTYPE = 13,
        CONTROLACTIONS = 14,
        SLOT = 15,
        CARD = 16,
        CHANNEL = 17,
        SLOTTRIP = 18,
        CARDTRIP = 19,
        CHANNELTRIP = 20,
        SLOTCLOSE = 21,
        CARDCLOSE = 22,
        CHANNELCLOSE = 23,
        DNPCLASS = 24,
        DNPFROZENCLASS = 25,
        DNPSTATICVAR = 26,
        DNPFROZSTATICVAR = 27,
        DNPEVENTVAR = 28,
        DNPFROZEVENTVAR = 29,
        DNPDEADBAND = 30,
        DNPHIGHLIMIT = 31,
        DNPLOWLIMIT = 32,
        DNPRAWLIMITS = 33,
        DnpDefaultOnline = 34,
        IECGROUP = 35,
        /// <summary>
        /// LAST, STARTINDEX and ENDINDEX follow on as 36, 37 and 38, and they are not sheet
        /// columns.
        /// </summary>
        LAST,
        STARTINDEX,
        ENDINDEX
    }
}
