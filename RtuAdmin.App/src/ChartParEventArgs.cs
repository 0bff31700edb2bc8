using System;

namespace RtuAdmin.App
{
    /// <summary>
    /// A value typed into a chart channel: the channel number and its raw value.
    /// </summary>
    public class ChartParEventArgs : EventArgs
    {
        public int ParNumber;

        public int ParValue;
    }
}
