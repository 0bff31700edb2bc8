/*
 * Holds the counters for an event log retrieval. From the device's newest log id, its event count
 * and the user's requested count, it derives how many events to fetch and the id just below the
 * oldest one to request. The constructor and SetToRetrieveAllAsNothingKnown put it in the unknown
 * state, with -1 device values and an unlimited count.
 */
#region Imports

using System;

#endregion

namespace RtuAdmin.App.EventLog
{
    public class RetrievalRangeForEventId
    {
        public long _mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1;
        public long _numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1;
        public uint _numberOfEventsUserAskedForOrZeroForAll;
        public long _numberOfEventsToGoBeforeStopping;
        public uint _oneBeforeOldestLogIdToRequestOrZeroForAll;

        public RetrievalRangeForEventId()
        {
            SetToRetrieveAllAsNothingKnown();
        }

        /// <summary>
        /// The count is the device count, or the smaller of that and a nonzero request, capped at
        /// the newest id. With newest id 500, 200 events and 50 requested, it gives 50 and 450;
        /// asking for 0 gives 200 and 300. With both device values still -1, the count is -1 and
        /// the id is 0.
        /// </summary>
        public void CalculateForFirmwareAfter2530()
        {
            if (_numberOfEventsUserAskedForOrZeroForAll == 0)
            {
                _numberOfEventsToGoBeforeStopping = _numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1;
            }
            else if (_numberOfEventsUserAskedForOrZeroForAll < _numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1)
            {
                _numberOfEventsToGoBeforeStopping = _numberOfEventsUserAskedForOrZeroForAll;
            }
            else
            {
                _numberOfEventsToGoBeforeStopping = _numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1;
            }
            if (_numberOfEventsToGoBeforeStopping > _mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1) // is count more
                                                                                                          // then # in list
            {
                _numberOfEventsToGoBeforeStopping = _mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1;
            }
            _oneBeforeOldestLogIdToRequestOrZeroForAll =
                (UInt32) (_mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1 - _numberOfEventsToGoBeforeStopping);
        }

        public void SetToRetrieveAllAsNothingKnown()
        {
            _mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1 = -1;
            _numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1 = -1;
            _numberOfEventsUserAskedForOrZeroForAll = 0;
            _numberOfEventsToGoBeforeStopping = long.MaxValue;
            _oneBeforeOldestLogIdToRequestOrZeroForAll = 0;
        }
    }
}
