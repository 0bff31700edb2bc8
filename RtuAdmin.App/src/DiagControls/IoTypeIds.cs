namespace RtuAdmin.App.DiagControls
{
    /// <summary>
    /// Point type codes sent with IO values; 19 is the plain digital output the other diagnostic
    /// controls send.
    /// </summary>
    public enum IoTypeIds
    {
        DigOP = 19
    }
}
