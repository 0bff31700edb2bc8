/*
 * Three capture range choices with implicit values ALL=0, SELECTED=1 and NEWEST=2.
 */
namespace RtuAdmin.App.Capture
{
    public enum CaptureRangeMode
    {
        ALL,
        SELECTED,
        NEWEST
    }
}
