/*
 * Workflow activity that asks the data channel for the device information, and on success merges
 * the returned value into the shared device-info object.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels;
using RtuAdmin.App.Framework.Transactions;

namespace RtuAdmin.App.Downloading.Workflows.Activities
{
    public class GetDeviceInfoActivity : WorkflowTransactionActivityBase<IDeviceInfo>
    {
        private readonly IDataChannel _dataChannel;
        private readonly IDeviceInfo _deviceInfo;

        public GetDeviceInfoActivity(IDataChannel dataChannel, IDeviceInfo deviceInfo)
        {
            _dataChannel = dataChannel;
            _deviceInfo = deviceInfo;
        }

        #region Overrides of WorkflowTransactionActivityBase<IDeviceInfo>

        protected override void Begin()
        {
            // Passes itself as the callback target, so the base class receives the result that End
            // later reads from Value.
            _dataChannel.SystemOperations.GetDeviceInfo(this);
        }

        public override Outcome End()
        {
            var outcome = base.End();
            // On any outcome other than Success the shared device info is left unchanged.
            if (outcome == Outcome.Success)
            {
                _deviceInfo.Merge(Value);
            }
            return outcome;
        }

        #endregion
    }
}
