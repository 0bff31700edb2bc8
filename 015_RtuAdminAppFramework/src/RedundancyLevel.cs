namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// UNKNOWN is 0, the default value, before a level has been assigned.
    /// </summary>
    public enum RedundancyLevel
    {
        UNKNOWN = 0,
        PRIMARY = 1,
        SECONDARY = 2
    }
}
