namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// NotSpecified is 0, so it is the default value.
    /// </summary>
    public enum PortCategory
    {
        NotSpecified = 0,
        Ethernet,
        Serial,
        Modem,
        Usb,
        Line2,
        Hart,
        Radio,
        Wiz3,
        Wiz5
    }
}
