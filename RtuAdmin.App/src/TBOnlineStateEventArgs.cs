/*
 * Event data carrying a single online or offline flag.
 */
using System;

namespace RtuAdmin.App
{
    public class TBOnlineStateEventArgs : EventArgs
    {
        public bool Online;

        public TBOnlineStateEventArgs()
        {
        }
    }
}
