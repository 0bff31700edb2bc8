using System;
using System.IO;
using System.Linq;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Utilities;
using RtuAdmin.Revision;

namespace RtuAdmin.PortPassThrus
{
    /// <summary>
    /// Writes an RTU's port pass-throughs as its termservroute.txt download file: a comment
    /// header like routes.txt's, then one line per applied pass-through (removed ones and ones
    /// still being added are left out):
    /// "serial-port ethernet-port tcp|udp port-number buffer-ms", ports by their config names.
    /// </summary>
    public class PortRoutesCompiler
    {
        private readonly IRtuModel _rtu;
        private readonly IClock _clock;
        private readonly IApplicationRevisionInfo _revisionInfo;

        public PortRoutesCompiler(IRtuModel rtu, IClock clock, IApplicationRevisionInfo revisionInfo)
        {
            _rtu = rtu;
            _clock = clock;
            _revisionInfo = revisionInfo;
        }

        public void Build(TextWriter writer)
        {
            var now = _clock.Now;
            writer.Write("# termservroute.txt\n");
            writer.Write("#Created: " + now.ToShortDateString() + " " + now.ToShortTimeString() + "\n");
            writer.Write("#RTU Name: " + _rtu.Name + "\n");
            writer.Write("#" + _revisionInfo.ProductName + " " + _revisionInfo.FileVersion + "\n");
            writer.Write("\n");
            foreach (var passThru in _rtu.PortPassThrus.Where(x => x.EntityState != EntityState.Removed && x.EntityState != EntityState.New))
            {
                writer.Write(string.Format("{0} {1} {2} {3} {4}\n",
                                           passThru.SerialPort.ConfigName,
                                           passThru.EthernetPort.ConfigName,
                                           passThru.EthernetPortType == EthernetDataLayerType.Udp ? "udp" : "tcp",
                                           passThru.PortNumber,
                                           (int) passThru.BufferTime.TotalMilliseconds));
            }
        }
    }
}
