namespace RtuAdmin.App.Ports
{
    /// <summary>
    /// How a radio port links: to one station, or to many. The values index the radio init
    /// strings (POINTTOPOINT, POINTTOMULTIPOINT).
    /// </summary>
    public enum RadioMode
    {
        PointToPoint = 0,
        PointToMultiPoint = 1
    }
}
