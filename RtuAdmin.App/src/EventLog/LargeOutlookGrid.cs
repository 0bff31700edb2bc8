namespace OutlookStyleControls
{
    /// <summary>
    /// An OutlookGrid for long lists such as an RTU event log: it paints through a back buffer so
    /// scrolling many rows does not flicker.
    /// </summary>
    public class LargeOutlookGrid : OutlookGrid
    {
        public LargeOutlookGrid()
        {
            DoubleBuffered = true;
        }
    }
}
