namespace RtuAdmin.App.Ports
{
    /// <summary>
    /// Maker of the radio on a radio port; the value is stored as the port's vendor id.
    /// </summary>
    public enum RadioPortVendorType
    {
        Pacom = 0
    }
}
