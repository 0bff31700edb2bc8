/*
 * Activity that compares the project's RTU number with the number reported by the connected
 * device, without waiting on any I/O.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Downloading.Workflows.Activities
{
    public class TestTargetRtuMatchActivity : IActivity<RtuAddressMatchOutcome>
    {
        private readonly IDeviceInfo _deviceInfo;
        private readonly IRtu _rtu;
        private IActivityListener<RtuAddressMatchOutcome> _listener;

        public TestTargetRtuMatchActivity(IDeviceInfo deviceInfo, IRtu rtu)
        {
            _deviceInfo = deviceInfo;
            _rtu = rtu;
            SyncRoot = new object();
        }

        #region IActivity<RtuAddressMatchOutcome> Members

        /// <summary>
        /// Completes at once by calling the listener back inside Begin; the comparison itself
        /// happens when End is called.
        /// </summary>
        public void Begin(IActivityListener<RtuAddressMatchOutcome> listener)
        {
            _listener = listener;
            _listener.OnCompleted(this);
        }

        public void Cancel()
        {
            // Swaps in a null listener so nothing is notified afterwards. There is no work in
            // progress to stop.
            _listener = new NullActivityListener<RtuAddressMatchOutcome>();
        }

        public RtuAddressMatchOutcome End()
        {
            // For example, project RTU 12 and device 12 gives Matches, and device 7 gives
            // Different. No project RTU, or a device with no number, gives Unknown.
            if ((_rtu != null) && _deviceInfo.Number.HasValue)
            {
                return _rtu.Number == _deviceInfo.Number
                    ? RtuAddressMatchOutcome.Matches
                    : RtuAddressMatchOutcome.Different;
            }
            return RtuAddressMatchOutcome.Unknown;
        }

        public void OnEvent(object value)
        {
        }

        public object SyncRoot { get; private set; }

        #endregion
    }
}
