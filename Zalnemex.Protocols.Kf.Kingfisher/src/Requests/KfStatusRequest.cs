/*
 * Turns the protocol's event-driven status reply into a blocking call. GetArgs runs Request, which
 * subscribes Response to the reply event and sends the status request. It then polls until
 * Response stores the reply and ClearResponse unsubscribes and clears Busy, the wait runs out, or
 * Cancel is set.
 */
using System;
using System.Threading;

using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace Zalnemex.Protocols.Kf.Kingfisher.Requests
{
    public abstract class KfRequest<KfEventArgs> {
        protected readonly KfProtocol _protocol = null;
        private readonly ILogger _logger;

        protected KfEventArgs Args = default(KfEventArgs);
        protected bool Busy = false;
        public bool Cancel = false;

        protected KfRequest(KfProtocol protocol, ILogger logger) {
            _protocol = protocol;
            _logger = logger;
        }

        protected abstract void Request();
        protected abstract void ClearResponse();

        public KfEventArgs GetArgs() {
            try {
                Cancel = false;
                Request();
                var waitTime = 0;

                // The limit counts loop passes, not milliseconds: 5000 sleeps of at least 10 ms
                // each wait about 50 seconds or more.
                while (Busy && waitTime < 5000 && !Cancel) {
                    Thread.Sleep(10);
                    waitTime++;
                }

                Cancel = false;
                // After a timeout or cancel this is whatever Request left, which for status
                // requests is null.
                return Args;
            } catch (Exception e) {
                throw e;
            }
        }

        protected void Response(object sender, KfEventArgs e) {
            Args = e;
            ClearResponse();
        }
    }

    public class KfStatusRequest : KfRequest<KFStatusEventArgs>
    {
        public KfStatusRequest(KfProtocol protocol, ILogger logger) : base(protocol, logger.GetChild("StatusRequest")) { }

        public int GetFirmwareVersion() {
            var firmwareVersion = 0;
            var args = GetArgs();
            if(args != null) {
                firmwareVersion = args.FirmwareVersion;
            }
            // A result of 0 means no reply arrived in time.
            return firmwareVersion;
        }

        protected override void Request()
        {
            Exception reqEx = null;

            Args = null;
            Busy = true;
            try
            {
                if (_protocol != null) {
                    _protocol.KFReqRTUStatusResponse += Response;
                    if (!_protocol.RegRTUStatus())
                    {
                        reqEx = new Exception("Connection unavailable");
                    }
                }
            }
            catch (Exception ex)
            {
                reqEx = ex;
            }

            if (reqEx != null)
            {
                // Unsubscribes and clears Busy before throwing, so a failed send leaves no handler
                // attached and GetArgs does not wait.
                ClearResponse();
                throw reqEx;
            }
        }

        protected override void ClearResponse()
        {
            Busy = false;
            if (_protocol != null) _protocol.KFReqRTUStatusResponse -= Response;
        }
    }
}
