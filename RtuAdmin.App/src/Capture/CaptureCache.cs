/*
 * Caches captured packets and text notes as CapturePacket objects. The base cache is built with
 * 1024 and the name "capture". Plain text notes, data with a mode, and receive errors are each
 * wrapped in a packet and added through AddObject.
 */
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Utilities.Capture;

namespace RtuAdmin.App.Capture
{
    public class CaptureCache : ObjectCache<CapturePacket>
    {
        private readonly ILogger _logger;

        public CaptureCache(ILogger logger) : base(1024, "capture")
        {
            _logger = logger.GetChild("CaptureCache");
        }

        public void AddInfoText(string text)
        {
            // A text-only note carries no raw bytes and is tagged as a user action.
            AddInfoText(null, KfCommsAnalyserDataArgs.DataMode.UserAction, text);
        }

        public void AddInfoText(byte[] data, KfCommsAnalyserDataArgs.DataMode mode, string text)
        {
            var cp = new CapturePacket(data, mode, text);
            AddObject(cp);
        }

        public void ReceiveError(KFResponseEventArgs args, KFRxEventArgs ex)
        {
            var message = "";

            // A timeout gets a fixed message. Any other result combines the protocol result, the
            // function code and the comm result. Either way, the received bytes from ex are stored
            // with the Invalid mode.
            if (args.CommResult == RxResult.Timeout)
            {
                message = "Timeout.  Cannot connect to RTU.";
            }
            else
            {
                message = "Error: " + args.KFProtocolResult + "   " + ex.FuncCode + "  " + args.CommResult;
            }

            AddInfoText(ex.Data, KfCommsAnalyserDataArgs.DataMode.Invalid, message);
        }
    }
}
