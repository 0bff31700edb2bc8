/*
 * Event arguments carrying one public ReadOnly flag that handlers can read or set.
 */
namespace RtuAdmin.App
{
    public class ReadOnlyEventArgs : System.EventArgs
    {
        public bool ReadOnly;
    }
}
