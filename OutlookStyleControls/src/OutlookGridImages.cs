namespace OutlookStyleControls
{
    /// <summary>
    /// The icons an OutlookGrid cell can show. A source value "GridViewImage.N" becomes an icon
    /// cell with image N (see OutlookGrid.GetImage). The numbers are the ones the application
    /// writes: 9 for an event log entry, and 12, 3 and 2 for the unit types of the RTU list
    /// (rack, G30, other); 0 and 1 are the sort arrows, as in imageList1.
    /// </summary>
    public enum OutlookGridImages
    {
        SORT_DESC = 0,
        SORT_ASC = 1,
        CP30 = 2,
        G30 = 3,
        InputModule = 4,
        OutputModule = 5,
        IOModule = 6,
        PSModule = 7,
        MC30Module = 8,
        EVENT_LOG_ENTRY = 9,
        DICTIONARY = 10,
        Kingfisher = 11,
        Rack = 12,
        CP30_1 = 13,
        CP30_2 = 14,
        CP30_m = 15,
        EXTERNAL1 = 16,
        EXTERNAL2 = 17,
        EXTERNAL3 = 18,
        EXTERNAL4 = 19
    }
}
