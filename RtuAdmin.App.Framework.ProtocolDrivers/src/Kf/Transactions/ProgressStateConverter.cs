/*
 * Maps a file-transfer progress state to two things: whether the transfer has ended, and the
 * workflow outcome it ended with. Both the read-file and send-file transactions use it.
 */
using System.Collections.Generic;
using IxvoRio.NWorkflow;
using Zalnemex.Protocols.Kf.Kingfisher;
using RtuAdmin.App.Framework.Transactions;


namespace RtuAdmin.App.Framework.ProtocolDrivers.Kf.Transactions
{
    public class ProgressStateConverter
    {
        private readonly BaseSendReqFile.ProgressState _progressstate;


        public ProgressStateConverter(BaseSendReqFile.ProgressState progressstate)
        {
            _progressstate = progressstate;
        }


        public bool Completed
        {
            // Every state except ReadInProgress counts as finished, including ReadError and
            // ReadTimedOut.
            get { return _progressstate != BaseSendReqFile.ProgressState.ReadInProgress; }
        }


        public Outcome Outcome
        {
            get
            {
                // The table is rebuilt each time the property is read; ReadInProgress maps to
                // Incomplete.
                var lookup = new Dictionary<BaseSendReqFile.ProgressState, Outcome>()
                    {
                        {BaseSendReqFile.ProgressState.ReadInProgress, (Outcome) TransactionOutcome.Incomplete},
                        {BaseSendReqFile.ProgressState.ReadError, (Outcome) TransactionOutcome.Failed},
                        {BaseSendReqFile.ProgressState.ReadCompleted, (Outcome) TransactionOutcome.Succeeded},
                        {BaseSendReqFile.ProgressState.ReadTimedOut, (Outcome) TransactionOutcome.TimedOut}
                    };
                // A state missing from the table makes the indexer throw KeyNotFoundException.
                return lookup[_progressstate];
            }
        }
    }
}
