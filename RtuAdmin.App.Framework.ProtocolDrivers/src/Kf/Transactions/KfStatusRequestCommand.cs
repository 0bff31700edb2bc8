/*
 * Sends a single KF status request and turns the reply into a device-info result. A good reply
 * yields a Cp30DeviceInfo carrying the firmware version, and anything else yields a NullDeviceInfo
 * with a Failed outcome. The connect and device-info transactions both use it.
 */
using System;
using IxvoRio.NWorkflow;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf.Transactions
{
    public class KfStatusRequestCommand
    {
        private readonly KfInitialiser _initialiser;
        private readonly ILogger _logger;


        public KfStatusRequestCommand(KfInitialiser initialiser, ILogger logger)
        {
            _initialiser = initialiser;
            _logger = logger;
        }


        public BlockingOperationTransaction<IDeviceInfo>.BlockingMethodOutcome<IDeviceInfo> Execute()
        {
            // The initial Incomplete outcome and empty device info are always replaced by one of
            // the branches below.
            var outcome = new BlockingOperationTransaction<IDeviceInfo>.BlockingMethodOutcome<IDeviceInfo>
                {
                    Outcome = (Outcome) TransactionOutcome.Incomplete,
                    ReturnValue = new Cp30DeviceInfo()
                };

            var request = new global::Zalnemex.Protocols.Kf.Kingfisher.Requests.KfStatusRequest(_initialiser.KFProt, _logger);
            KFStatusEventArgs statusResult = request.GetArgs();
            // A null result and a bad receive result are handled the same way.
            if ((statusResult == null) || (statusResult.CommResult != RxResult.g_RXGOOD))
            {
                outcome.ReturnValue = new NullDeviceInfo();
                outcome.Outcome = (Outcome) TransactionOutcome.Failed;
            }
            else
            {
                // The firmware number holds the major version in its hundreds and the minor
                // version in the remainder, so 312 gives version 3.12 and 205 gives 2.5.
                outcome.ReturnValue = new Cp30DeviceInfo()
                    {
                        FirmwareVersion = new Version(statusResult.FirmwareVersion/100, statusResult.FirmwareVersion%100)
                    };
                outcome.Outcome = (Outcome) TransactionOutcome.Succeeded;
            }

            return outcome;
        }
    }
}
