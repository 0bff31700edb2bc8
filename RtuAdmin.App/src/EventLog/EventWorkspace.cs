/*
 * Retrieves an RTU's event log over the Kingfisher protocol, shows it in an Outlook-style grid
 * grouped by relative day, and can export it to CSV or clear the log on the RTU. Each operation
 * calls StartOnlineMode to get an initialiser and subscribe seven response handlers, then sends
 * one request. The chain continues in EventProc, which the handlers reach on the UI thread through
 * BeginInvoke. StopOnlineMode unsubscribes and releases the initialiser whenever a chain ends or a
 * request fails. A retrieval first asks for RTU status and then picks one of three request
 * sequences by firmware version, while _retrievalRangeForEventId carries the counts and ids that
 * set where reading starts and when it stops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using OutlookStyleControls;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.ProjectTree;
using RtuAdmin.App.Properties;
using Settings = RtuAdmin.App.Properties.Settings;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.EventLog
{
    /// <summary>
    /// Every grid, menu and export path reads Info, so the tree node passed in must be an
    /// RtuTreeNode whose Rtu carries event log info. Received rows build up in Info.ElData, and the
    /// grid is rebound to Info.ElDataSet only at chosen points.
    /// </summary>
    public class EventWorkspace : UserControl
    {
        /// <summary>
        /// Stored in the Image column of each added row.
        /// </summary>
        private static string GRIDVIEWIMAGE9 = "GridViewImage.9";
        /// <summary>
        /// Standard .NET format giving uppercase hex with at least two digits, so flags 10 become
        /// "0A".
        /// </summary>
        private static string X2 = "X2";
        private readonly IOwningWindow _parentView;
        private readonly IAccessControl _accessController;
        private readonly ILogger _logger;
        /// <summary>
        /// Taken from the tree node in the constructor; Info returns null while this is null.
        /// </summary>
        public Rtu RTU;

        /// <summary>
        /// Built once in CustomInitialize, so its Export and Clear Log enabled states reflect the
        /// row count and permissions at that moment.
        /// </summary>
        private ContextMenuStrip _contmenu;
        /// <summary>
        /// Created on each double-click of an event row; ScrollEventLog moves the selection and
        /// updates this view.
        /// </summary>
        private EventLogMsgView _elScrollDlg;
        /// <summary>
        /// Replaced by each StartOnlineMode; every request and handler subscription in a chain goes
        /// through its KFProt.
        /// </summary>
        private KfInitialiser _kfInit;
        /// <summary>
        /// Shared by the whole request chain: DoLogIndex and DoNumEvents fill in RTU values,
        /// SimpleRetrieveEvents reads them, and RememberEvents counts down the remaining quota.
        /// </summary>
        private readonly RetrievalRangeForEventId _retrievalRangeForEventId;
        /// <summary>
        /// Pointer index at the last periodic grid refresh during a new-events retrieval;
        /// HandleNewEventsResponse compares it with each batch's PointerStartIndex.
        /// </summary>
        private uint _previousIndex;
        /// <summary>
        /// True for a real retrieval and false for the Count button, so DoNumEvents knows whether
        /// to go on and request events or stop after showing the count.
        /// </summary>
        private bool _requestedRetrieval;
        /// <summary>
        /// Counts restarts after a KF_RESPONSE_NOMORE reply; the Retrieve button resets it, and
        /// EventProc stops restarting once it reaches 3.
        /// </summary>
        private int _retrieveEventsAttempts;
        /// <summary>
        /// Limits the timestamp conversion debug line to the first event converted by this control.
        /// </summary>
        private bool _oneTimestampTranslationHasBeenLogged = false;

        /// <summary>
        /// RTU must be assigned before InitializeComponent and CustomInitialize run, because
        /// CustomInitialize binds the grid to Info.ElDataSet.
        /// </summary>
        public EventWorkspace(IOwningWindow parentView, TBTreeNode tn, IAccessControl accessController, ILogger logger)
        {
            _parentView = parentView;
            _accessController = accessController;
            _logger = logger.GetChild("Events");
            var node = (RtuTreeNode)tn;
            RTU = node.Rtu;
            _retrievalRangeForEventId = new RetrievalRangeForEventId();
            InitializeComponent();
            CustomInitialize();
        }

        private EventLogInfo Info => RTU != null ? RTU.EvtLogInfo : null;

        private void ShowCannotConnectMessageBox()
        {
            MessageBox.Show(_parentView, "Connection to RTU cannot be established.", ToolboxApplication.PROGRAMNAME,
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Adds one grid row for an event, in the same column order that UpdateEventLogData
        /// creates: Image, Date (the day name from GetDateName), Id, Time, RTU, Name, Value, Flags,
        /// HexFlags, Type, Priority. The Time column holds the timestamp after conversion by
        /// RtuLocalTimeBrain, and the Date column is derived from that converted value.
        /// </summary>
        private void AddEventLogRow(RTUEvent rtuEvent)
        {
            try
            {
                var timestamp = Info.RtuLocalTimeBrain.GetTimestamp(rtuEvent);
                if (!_oneTimestampTranslationHasBeenLogged)
                {
                    // The raw Timestamp is shown as seconds after the Unix epoch so it can be
                    // compared with the converted value in the log.
                    _logger.Debug("TimeZone: GetTimestamp(rtuEvent)=" + timestamp + ", rtuEvent.Timestamp=" + new DateTime(1970, 1, 1).AddSeconds(rtuEvent.Timestamp) + ", rtuEvent.Id=" + rtuEvent.Id);
                    _oneTimestampTranslationHasBeenLogged = true;
                }
                var dateflags = rtuEvent.Flags.ToString(X2);
                object[] d =
                {
                    GRIDVIEWIMAGE9,
                    GetDateName(timestamp), rtuEvent.Id, timestamp, rtuEvent.RTUNumber,
                    rtuEvent.VariableName,
                    rtuEvent.Value,
                    rtuEvent.Flags,
                    dateflags,
                    rtuEvent.Type,
                    rtuEvent.Priority
                };
                // A failure to add the row is logged and the event is skipped. A failure while
                // building the row is logged and rethrown to the caller.
                try
                {
                    Info.ElData.Rows.Add(d);
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Exception while adding row to ElData.", e);
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while parsing RTUEvent.", e);
                throw;
            }
        }

        /// <summary>
        /// Clears only the local rows and then rebinds, which leaves the grid with empty
        /// placeholder columns. The log on the RTU is not touched.
        /// </summary>
        private void ClearView(Object sender, EventArgs e)
        {
            Info.ElData.Rows.Clear();
            UpdateEventLogData(Info.ElDataSet);
            countLabel.Text = "";
        }

        /// <summary>
        /// Empty handler; it is subscribed here and removed again in Dispose.
        /// </summary>
        private void CommToRTUChangedProc(Object obj, CommunicatingToRTUEventArgs e)
        {
        }

        /// <summary>
        /// The menu is built after EnableControls and before the first bind. Both read the row
        /// count of Info.ElDataSet.
        /// </summary>
        private void CustomInitialize()
        {
            ToolboxApplication.RootForm.CommToRTUChanged += CommToRTUChangedProc;
            EnableControls(true);
            outlookGrid1.SkinOutlook();
            _contmenu = MakeContextMenuStrip();
            UpdateEventLogData(Info.ElDataSet);
        }


        /// <summary>
        /// Handles the RX_INDEX reply in the firmware-above-2530 chain (GetEventLogIndex, then
        /// GetNumEvents, then SimpleRetrieveEvents). It stores the most recent log id and asks for
        /// the event count. The chain ends here if the reply failed or the count request could not
        /// be sent.
        /// </summary>
        private void DoLogIndex(KFSendNumberEventArgs sendNumArgs)
        {
            bool getNumEvents = false;
            if (sendNumArgs.CommResult == RxResult.RX_OK)
            {
                _retrievalRangeForEventId._mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1 = sendNumArgs.Number;
                _logger.Trace("Received most recent log id of {0}.", _retrievalRangeForEventId._mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1);
                getNumEvents = _kfInit.KFProt.GetNumEvents();
            }

            if (!getNumEvents)
            {
                StopOnlineMode();
            }
        }

        /// <summary>
        /// Handles the RX_NUM reply for both the Count button and retrieval. A failed reply shows
        /// "..." and leaves the stored count unchanged.
        /// </summary>
        private void DoNumEvents(KFSendNumberEventArgs sendNumArgs)
        {
            if (sendNumArgs.CommResult == RxResult.RX_OK)
            {
                _retrievalRangeForEventId._numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1 = sendNumArgs.Number;
                countLabel.Text = sendNumArgs.Number + " Events";
            }
            else
            {
                countLabel.Text = "...";
            }

            // Retrieval goes on only when it was requested and the RTU reports at least one event.
            // A count-only request, or an empty log, ends online mode here.
            if (_requestedRetrieval && _retrievalRangeForEventId._numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1 > 0)
            {
                SimpleRetrieveEvents();
            }
            else
            {
                StopOnlineMode();
            }
        }

        /// <summary>
        /// Clear depends only on holding either edit permission, not on the enable argument. Export
        /// depends only on there being rows to save.
        /// </summary>
        private void EnableControls(bool enable)
        {
            btnRetrieve.Enabled = enable;
            btnClear.Enabled = _accessController.HasPermission(PermissionID.EditRTUControlConfig) ||
                               _accessController.HasPermission(PermissionID.EditRTUConfig);
            btnSave.Enabled = Info.ElDataSet.Tables["EventLogData"].Rows.Count > 0;
            btnFilter.Enabled = enable;
            chkFilter.Enabled = enable;
            btnCount.Enabled = enable;
        }

        /// <summary>
        /// A name paired with the start day of the period it labels; GetDateName builds an ordered
        /// list of these as boundaries.
        /// </summary>
        private struct DateNameTimestamp
        {
            public readonly string DayName;
            public readonly DateTime TS;

            public DateNameTimestamp(string dayName, DateTime ts)
            {
                DayName = dayName;
                TS = ts;
            }
        }

        /// <summary>
        /// Labels a date by where its day falls relative to the local date now. The boundaries are
        /// stored newest first: Today, then each earlier day of this week back to Monday, then
        /// Monday a week back ("Last Week"), then two and three weeks back, then the first day of
        /// last month. A day between two boundaries takes the older one's name. For example, on a
        /// Wednesday the boundaries are Today, Tuesday (-1), Monday (-2), Last Week (-9), Two Weeks
        /// Ago (-16), Three Weeks Ago (-23), so an event six days back is labelled "Last Week".
        /// </summary>
        private string GetDateName(DateTime dt)
        {
            var currentDay = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0);
            var currentDayName = "Unknown";
            var nameCount = 0;

            var days = new SortedDictionary<int, DateNameTimestamp>();

            var now = DateTime.Now;
            var today = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
            days.Add(nameCount++, new DateNameTimestamp("Today", today));
            // Sunday's DayOfWeek value of 0 becomes 7, so weeks run Monday to Sunday. On a Monday
            // the loop adds nothing and Last Week falls exactly seven days back.
            var dayOfWeek = (int)(today.DayOfWeek);
            if (dayOfWeek == 0)
                dayOfWeek = 7;
            for (var i = 1; i < dayOfWeek; i++)
            {
                var yesterday = today - new TimeSpan(i, 0, 0, 0);
                var yesterdayName = "";
                // dayOfWeek - i is the weekday number of the day being added; it runs from
                // dayOfWeek-1 down to 1 (Monday).
                switch (dayOfWeek - i)
                {
                    case 1:
                        yesterdayName = "Monday";
                        break;
                    case 2:
                        yesterdayName = "Tuesday";
                        break;
                    case 3:
                        yesterdayName = "Wednesday";
                        break;
                    case 4:
                        yesterdayName = "Thursday";
                        break;
                    case 5:
                        yesterdayName = "Friday";
                        break;
                    case 6:
                        yesterdayName = "Saturday";
                        break;
                }
                days.Add(nameCount++, new DateNameTimestamp(yesterdayName, yesterday));
            }

            // dayOfWeek - 1 steps back to this week's Monday. Each extra 7 days moves back one
            // more week.
            var lastWeek = today - new TimeSpan((dayOfWeek - 1) + 7, 0, 0, 0);
            days.Add(nameCount++, new DateNameTimestamp("Last Week", lastWeek));

            var twoWeeksAgo = today - new TimeSpan((dayOfWeek - 1) + 14, 0, 0, 0);
            days.Add(nameCount++, new DateNameTimestamp("Two Weeks Ago", twoWeeksAgo));

            var threeWeeksAgo = today - new TimeSpan((dayOfWeek - 1) + 21, 0, 0, 0);
            days.Add(nameCount++, new DateNameTimestamp("Three Weeks Ago", threeWeeksAgo));

            // The first day of last month is found by stepping one day back from the first of this
            // month and taking that month's first day.
            var firstDayOfThisMonth = new DateTime(today.Year, today.Month, 1);
            var lastMonth = firstDayOfThisMonth - new TimeSpan(1, 0, 0, 0);
            var lastMonthFirstDay = new DateTime(lastMonth.Year, lastMonth.Month, 1);
            days.Add(nameCount++, new DateNameTimestamp("Last Month", lastMonthFirstDay));

            // Future days and days before last month are settled before the boundary search, so
            // the search only sees days from last month's first day up to yesterday.
            if (currentDay > today)
            {
                currentDayName = "The Future.  Is the clock in the RTU correct?";
            }
            else if (currentDay == today)
            {
                currentDayName = "Today";
            }
            else if (currentDay < lastMonthFirstDay)
            {
                currentDayName = "Older";
            }
            else
            {
                // The boundaries strictly decrease: the first of last month is at least 28 days
                // back, while three weeks ago is at most 27 days back. A day in the searched range
                // therefore matches a pair before i reaches the last entry.
                for (var i = 0; i < days.Count; i++)
                {
                    var newerBoundary = days[i];
                    var olderBoundary = days[i + 1];
                    if (currentDay < newerBoundary.TS && currentDay >= olderBoundary.TS)
                    {
                        currentDayName = olderBoundary.DayName;
                        break;
                    }
                }
            }

            return currentDayName;
        }

        /// <summary>
        /// Adds events only while the quota in _numberOfEventsToGoBeforeStopping is above zero,
        /// counting it down once per row. Later events in the same batch are dropped. The status
        /// bar shows the total rows held, not the size of this batch.
        /// </summary>
        private void RememberEvents(IEnumerable<RTUEvent> rtuEvents)
        {
            if (rtuEvents != null)
            {
                foreach (var e in rtuEvents)
                {
                    if (_retrievalRangeForEventId._numberOfEventsToGoBeforeStopping > 0)
                    {
                        AddEventLogRow(e);
                        _retrievalRangeForEventId._numberOfEventsToGoBeforeStopping--;
                    }
                }
            }
            else
            {
                _logger.Trace("no events");
            }
            ToolboxApplication.RootForm.SetStatusText("Retrieved " + Info.ElDataSet.Tables["EventLogData"].Rows.Count + " events");
        }

        /// <summary>
        /// Ends a chain after a failed reply. A failed start reply marks the RTU Disconnected and
        /// any other kind marks it Error. Rows received so far are shown only if there are some,
        /// which avoids rebinding to empty placeholder columns.
        /// </summary>
        private void GotNeitherEventsNorFinish(EventLogRxResult elRxRes)
        {
            if (elRxRes == EventLogRxResult.RX_START)
            {
                ToolboxApplication.RootForm.RtuCommState = CommState.Disconnected;
            }
            else
            {
                ToolboxApplication.RootForm.RtuCommState = CommState.Error;
            }
            if (Info.ElDataSet.Tables["EventLogData"].Rows.Count > 0)
            {
                UpdateEventLogData(Info.ElDataSet);
            }
            ToolboxApplication.RootForm.SetStatusText("Retrieved " + Info.ElDataSet.Tables["EventLogData"].Rows.Count + " events");
            StopOnlineMode();
        }

        /// <summary>
        /// Handles the firmware-below-1914 chain, which began with GetEventsStart. Both OK and LAST
        /// replies are accepted. While EventsRemaining is above zero it asks for more, echoing the
        /// reply's function code, remaining count and batch size. The grid is rebound only when
        /// nothing remains. If the follow-up request cannot be sent, online mode ends without a
        /// rebind.
        /// </summary>
        private void HandleStartOrMoreEventsResponse(EventLogRxResult elRxRes, KFResponseEventArgs e)
        {
            if (e.CommResult == RxResult.RX_OK &&
                (e.KFProtocolResult == KFResult.KF_RESPONSE_OK || e.KFProtocolResult == KFResult.KF_RESPONSE_LAST))
            {
                ToolboxApplication.RootForm.RtuCommState = CommState.Connected;
                var sendEventsArgs = (KFSendEventsEventArgs)e;
                RememberEvents(sendEventsArgs.RTUEvents);
                var getMoreOK = true;
                if (sendEventsArgs.EventsRemaining > 0)
                {
                    getMoreOK = _kfInit.KFProt.GetEventsMore(
                        sendEventsArgs.FuncCode,
                        sendEventsArgs.EventsRemaining,
                        sendEventsArgs.NumberOfEvents);
                }
                if ((sendEventsArgs.EventsRemaining == 0) || !getMoreOK)
                {
                    if (sendEventsArgs.EventsRemaining == 0)
                    {
                        UpdateEventLogData(Info.ElDataSet);
                    }
                    StopOnlineMode();
                }
            }
            else
            {
                GotNeitherEventsNorFinish(elRxRes);
            }
        }

        /// <summary>
        /// Handles each GetEventLogNew batch. It asks for the next batch from the reply's
        /// PointerStartIndex whenever the batch had events or the quota still has room.
        /// </summary>
        private void HandleNewEventsResponse(EventLogRxResult elRxRes, KFResponseEventArgs e)
        {
            _logger.Trace("Receive new evetns responsone: {0}", e);

            if (e.CommResult == RxResult.RX_OK && (e.KFProtocolResult == KFResult.KF_RESPONSE_OK || e.KFProtocolResult == KFResult.KF_RESPONSE_LAST))
            {
                ToolboxApplication.RootForm.RtuCommState = CommState.Connected;
                var sendEventsArgs = (KFSendEventLogNewEventArgs)e;
                RememberEvents(sendEventsArgs.RTUEvents);

                var ok = _retrievalRangeForEventId._numberOfEventsToGoBeforeStopping > 0;
                var getNextEventsOK = true;
                if (sendEventsArgs.NumberOfEvents > 0 || ok)
                {
                    var filter = chkFilter.Checked ? Info.Elfilter : null;
                    getNextEventsOK = _kfInit.KFProt.GetEventLogNew(sendEventsArgs.PointerStartIndex, filter);
                }

                // The chain ends when a batch holds fewer than 5 events, the quota is used up, or
                // the next request could not be sent. In every such case the grid is rebound
                // first.
                if (sendEventsArgs.NumberOfEvents < 5 || !ok || !getNextEventsOK)
                {
                    UpdateEventLogData(Info.ElDataSet);
                    StopOnlineMode();
                }
                else
                {
                    // While the chain runs, the grid is refreshed as the pointer advances: every
                    // more than 100 indexes up to 500, and every more than 1000 beyond that. For
                    // example, with _previousIndex 300 and PointerStartIndex 450, the difference
                    // of 150 exceeds 100, so the grid refreshes and 450 is stored.
                    int limit = ((sendEventsArgs.PointerStartIndex <= 500) ? 100 : 1000);
                    if ((sendEventsArgs.PointerStartIndex - _previousIndex) > limit)
                    {
                        UpdateEventLogData(Info.ElDataSet);
                        _previousIndex = sendEventsArgs.PointerStartIndex;
                    }
                }
            }
            else
            {
                GotNeitherEventsNorFinish(elRxRes);
            }
        }

        /// <summary>
        /// Opens the filter dialog modally on Info.Elfilter. Retrievals use that filter only while
        /// Apply Filter is checked.
        /// </summary>
        private void btnFilter_Click_1(Object sender, EventArgs e)
        {
            var filterDlg = new EventLogFilterDlg(_parentView, Info.Elfilter);
            filterDlg.ShowDialog();
        }

        /// <summary>
        /// Export and Clear Log reuse the button handlers, so they get the same empty-log check and
        /// confirmation. Clear View only clears the local display.
        /// </summary>
        private ContextMenuStrip MakeContextMenuStrip()
        {
            var cm = new ContextMenuStrip();

            var exportItem = new ToolStripMenuItem("Export", null, btnSave_Click) { Name = "Export" };
            cm.Items.Add(exportItem);
            cm.Items.Add(new ToolStripSeparator());
            var clearViewItem = new ToolStripMenuItem("Clear View", null, ClearView) { Name = "ClearView" };
            cm.Items.Add(clearViewItem);
            var clearLogItem = new ToolStripMenuItem("Clear Log", null, btnClear_Click) { Name = "ClearLog" };
            cm.Items.Add(clearLogItem);

            exportItem.Enabled = Info.ElDataSet.Tables["EventLogData"].Rows.Count > 0;
            clearLogItem.Enabled = _accessController.HasPermission(PermissionID.EditRTUControlConfig) ||
                                   _accessController.HasPermission(PermissionID.EditRTUConfig);
            return cm;
        }

        /// <summary>
        /// Moves the selection from the selected row to the nearest event row above or below it,
        /// skipping group header rows. If none exists before the grid edge, nothing changes. It is
        /// reached only through the message view's scroll event, so _elScrollDlg is already set.
        /// </summary>
        private void ScrollEventLog(bool up)
        {
            if (outlookGrid1.SelectedRows != null && outlookGrid1.SelectedRows.Count > 0)
            {
                var i = outlookGrid1.SelectedRows[0].Index;
                int j;
                var k = -1;
                if (up)
                {
                    for (j = i; (j > 0);)
                    {
                        j--;
                        var r1 = (OutlookGridRow)outlookGrid1.Rows[j];
                        if (!r1.IsGroupRow)
                        {
                            k = j;
                            break;
                        }
                    }
                }
                else
                {
                    for (j = i; j < outlookGrid1.Rows.Count - 1;)
                    {
                        j++;
                        var r1 = (OutlookGridRow)outlookGrid1.Rows[j];
                        if (!r1.IsGroupRow)
                        {
                            k = j;
                            break;
                        }
                    }
                }
                if (k != -1)
                {
                    var r = (OutlookGridRow)outlookGrid1.Rows[k];
                    r.Selected = true;
                    _elScrollDlg.Event = r;
                }
            }
        }

        /// <summary>
        /// Works out the starting point for GetEventLogNew, then sends it. When DoLogIndex has
        /// stored a most recent id (0 or more), the range object computes the start. Otherwise,
        /// when the RTU holds more events than a non-zero user limit, it starts past the surplus:
        /// 1200 events with a limit of 200 gives 1000. Otherwise it sends 0.
        /// </summary>
        private void SimpleRetrieveEvents()
        {
            var filter = chkFilter.Checked ? Info.Elfilter : null;
            uint r = 0;

            if (_retrievalRangeForEventId._mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1 >= 0)
            {
                _retrievalRangeForEventId.CalculateForFirmwareAfter2530();
                r = _retrievalRangeForEventId._oneBeforeOldestLogIdToRequestOrZeroForAll;
            }
            else if (_retrievalRangeForEventId._numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1 > _retrievalRangeForEventId._numberOfEventsUserAskedForOrZeroForAll
                     && _retrievalRangeForEventId._numberOfEventsUserAskedForOrZeroForAll > 0)
            {
                r = (uint)(_retrievalRangeForEventId._numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1 - _retrievalRangeForEventId._numberOfEventsUserAskedForOrZeroForAll);
            }

            _logger.Debug("SimpleRetriveEvents:\r\n" +
                "_mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1 = " + _retrievalRangeForEventId._mostRecentLogIdOnCp30WhenWeStartedRetrievalOrMinus1 + "\r\n" +
                " _numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1 = " + _retrievalRangeForEventId._numberOfEventsOnCp30WhenWeStartedRetrievalOrMinus1 + "\r\n" +
                "             _numberOfEventsUserAskedForOrZeroForAll = " + _retrievalRangeForEventId._numberOfEventsUserAskedForOrZeroForAll + "\r\n" +
                "                   _numberOfEventsToGoBeforeStopping = " + _retrievalRangeForEventId._numberOfEventsToGoBeforeStopping + "\r\n" +
                "           oneBeforeOldestLogIdToRequestOrZeroForAll = " + r);

            // Local rows and the grid are cleared only after the request has been sent, so a
            // failed request leaves the previous results visible.
            var getEventLogOk = _kfInit.KFProt.GetEventLogNew(r, filter);
            if (getEventLogOk)
            {
                UpdateEventLogData(null);
                Info.ElData.Clear();
                ToolboxApplication.RootForm.SetStatusText("Retrieving events from RTU...");
                Cursor.Current = Cursors.WaitCursor;
            }
            else
                StopOnlineMode();
        }

        /// <summary>
        /// Starts a retrieval by resetting the range and asking for RTU status. ReqRTUStatusProc
        /// then picks the request sequence from the firmware version. Online mode stays open
        /// between the two steps, and each RetrieveEventsN restarts it.
        /// </summary>
        private void RetrieveEvents()
        {
            _retrievalRangeForEventId.SetToRetrieveAllAsNothingKnown();

            Cursor.Current = Cursors.WaitCursor;
            if (StartOnlineMode())
            {
                var regOK = _kfInit.KFProt.RegRTUStatus();
                if (!regOK)
                {
                    ToolboxApplication.RootForm.SetStatusText("Retrieve Failed");
                    Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                // Shown through the owning window's dispatcher rather than called directly.
                _parentView.Dispatcher.Invoke(ShowCannotConnectMessageBox);
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Disables the controls, marks the root form as communicating, and subscribes all seven
        /// response handlers to the new initialiser's protocol object. Each call subscribes again,
        /// so each paired sequence in this control calls StopOnlineMode before a second
        /// StartOnlineMode. On failure it waits 500 ms, clears the communicating flag, and
        /// re-enables the controls.
        /// </summary>
        private bool StartOnlineMode()
        {
            EnableControls(false);
            ToolboxApplication.RootForm.CommunicatingToRTU = true;
            cancelButton.Enabled = true;

            _kfInit = RTU.GetKFInitialiser(true);
            if (_kfInit != null && _kfInit.KFInitialized)
            {
                _kfInit.KFProt.KFGetEventsStartResponse += GetEventsStartProc;
                _kfInit.KFProt.KFGetEventsMoreResponse += GetEventsMoreProc;
                _kfInit.KFProt.KFClearEventLogResponse += ClearEventLogProc;
                _kfInit.KFProt.KFSendEventNumResponse += SendEventNumProc;
                _kfInit.KFProt.KFSendEventLogIndexResponse += SendEventLogIndexProc;
                _kfInit.KFProt.KFGetEventLogNewResponse += GetEventLogNewProc;
                _kfInit.KFProt.KFReqRTUStatusResponse += ReqRTUStatusProc;
                return true;
            }
            _logger.Trace("Can't StartOnlineMode");
            ToolboxApplication.RootForm.CommunicatingToRTU = false;
            Thread.Sleep(500);
            EnableControls(true);
            return false;
        }

        /// <summary>
        /// Ends a chain: it restores the cursor, unsubscribes the handlers and releases the
        /// initialiser through the root form when one was initialised, and then re-enables the
        /// controls. Chains, Cancel and Dispose all call it, sometimes more than once for the same
        /// chain.
        /// </summary>
        private void StopOnlineMode()
        {
            Cursor.Current = Cursors.Default;
            cancelButton.Enabled = false;
            if (_kfInit != null && _kfInit.KFInitialized)
            {
                _kfInit.KFProt.KFGetEventsStartResponse -= GetEventsStartProc;
                _kfInit.KFProt.KFGetEventsMoreResponse -= GetEventsMoreProc;
                _kfInit.KFProt.KFClearEventLogResponse -= ClearEventLogProc;
                _kfInit.KFProt.KFSendEventNumResponse -= SendEventNumProc;
                _kfInit.KFProt.KFSendEventLogIndexResponse -= SendEventLogIndexProc;
                _kfInit.KFProt.KFGetEventLogNewResponse -= GetEventLogNewProc;
                _kfInit.KFProt.KFReqRTUStatusResponse -= ReqRTUStatusProc;
                ToolboxApplication.RootForm.UninitKf(_kfInit);
            }
            EnableControls(true);
            ToolboxApplication.RootForm.CommunicatingToRTU = false;
        }

        private delegate void EventProcDelegate(EventLogRxResult elRxRes, KFResponseEventArgs e);

        /// <summary>
        /// Protocol callbacks may arrive off the UI thread. Each handler queues EventProc on this
        /// control's thread with BeginInvoke, tagged with the kind of reply, and returns without
        /// waiting.
        /// </summary>
        private void GetEventsStartProc(Object obj, KFSendEventsEventArgs e)
        {
            EventProcDelegate d = EventProc;
            BeginInvoke(d, EventLogRxResult.RX_START, e);
        }

        private void GetEventsMoreProc(Object obj, KFSendEventsEventArgs e)
        {
            EventProcDelegate d = EventProc;
            BeginInvoke(d, EventLogRxResult.RX_MORE, e);
        }

        private void ClearEventLogProc(Object obj, KFResponseEventArgs e)
        {
            EventProcDelegate d = EventProc;
            BeginInvoke(d, EventLogRxResult.RX_CLEAR, e);
        }

        /// <summary>
        /// EventProc casts RX_NUM and RX_INDEX replies to KFSendNumberEventArgs.
        /// </summary>
        private void SendEventNumProc(Object obj, KFResponseEventArgs e)
        {
            EventProcDelegate d = EventProc;
            BeginInvoke(d, EventLogRxResult.RX_NUM, e);
        }

        private void SendEventLogIndexProc(Object obj, KFResponseEventArgs e)
        {
            EventProcDelegate d = EventProc;
            BeginInvoke(d, EventLogRxResult.RX_INDEX, e);
        }

        private void GetEventLogNewProc(Object obj, KFSendEventLogNewEventArgs e)
        {
            EventProcDelegate d = EventProc;
            BeginInvoke(d, EventLogRxResult.RX_NEWEVENTS, e);
        }

        private delegate void RetrieveEventDelegate();

        /// <summary>
        /// Chooses the sequence by firmware version: below 1914 uses GetEventsStart, 1914 to 2530
        /// inclusive begins with GetNumEvents, and above 2530 begins with GetEventLogIndex. For
        /// example, 2530 takes RetrieveEvents2. The RTU's time zone is stored before the sequence
        /// is queued, so the rows added later convert their timestamps with it.
        /// </summary>
        private void ReqRTUStatusProc(Object obj, KFStatusEventArgs e)
        {
            RetrieveEventDelegate r = null;
            if (e.FirmwareVersion < 1914)
            {
                r = RetrieveEvents1;
            }
            else if (e.FirmwareVersion <= 2530)
            {
                r = RetrieveEvents2;
            }
            else
            {
                r = RetrieveEvents3;
            }
            Info.RtuLocalTimeBrain.SetTimeZone(e);
            _logger.Debug("TimeZone: SetTimeZone(KFStatusEventArgs e). e.TimeZoneEnabled=" + e.TimeZoneEnabled + ", e.TimeZone=" + e.TimeZone);
            BeginInvoke(r);
        }

        /// <summary>
        /// Runs on the UI thread and sends each tagged reply to its handler.
        /// </summary>
        private void EventProc(EventLogRxResult elRxRes, KFResponseEventArgs e)
        {
            switch (elRxRes)
            {
                case EventLogRxResult.RX_START:
                case EventLogRxResult.RX_MORE:
                    // A KF_RESPONSE_NOMORE reply to a start or more request restarts the whole
                    // retrieval, up to three times. After that the reply goes to
                    // HandleStartOrMoreEventsResponse, which does not accept NOMORE and ends the
                    // chain as a failure.
                    if (e.CommResult == RxResult.RX_OK &&
                        e.KFProtocolResult == KFResult.KF_RESPONSE_NOMORE &&
                        _retrieveEventsAttempts < 3)
                    {
                        StopOnlineMode();
                        RetrieveEvents();
                        _retrieveEventsAttempts++;
                    }
                    else
                    {
                        HandleStartOrMoreEventsResponse(elRxRes, e);
                    }
                    break;
                case EventLogRxResult.RX_CLEAR:
                    if (e.CommResult == RxResult.RX_OK && e.KFProtocolResult == KFResult.KF_RESPONSE_OK)
                    {
                        ToolboxApplication.RootForm.RtuCommState = CommState.Connected;
                    }
                    else
                    {
                        ToolboxApplication.RootForm.RtuCommState = CommState.Error;
                    }
                    // Local rows are cleared whether or not the RTU reported a successful clear.
                    Info.ElData.Rows.Clear();
                    StopOnlineMode();
                    break;
                case EventLogRxResult.RX_NUM:
                    var sendNumArgs = (KFSendNumberEventArgs)e;
                    DoNumEvents(sendNumArgs);
                    break;
                case EventLogRxResult.RX_INDEX:
                    var sendNumArgs2 = (KFSendNumberEventArgs)e;
                    DoLogIndex(sendNumArgs2);
                    break;
                case EventLogRxResult.RX_NEWEVENTS:
                    HandleNewEventsResponse(elRxRes, e);
                    break;
            }
        }

        /// <summary>
        /// Firmware below 1914: restarts online mode and requests all events through
        /// GetEventsStart, using the filter only when Apply Filter is checked. No count is fetched
        /// and no limit is asked for.
        /// </summary>
        private void RetrieveEvents1()
        {
            StopOnlineMode();
            if (StartOnlineMode())
            {
                var filter = chkFilter.Checked ? Info.Elfilter : null;
                var getEventsOK = _kfInit.KFProt.GetEventsStart(filter);
                if (getEventsOK)
                {
                    UpdateEventLogData(null);
                    Info.ElData.Clear();
                    ToolboxApplication.RootForm.SetStatusText("Retrieving events from RTU...");
                }
                else
                {
                    StopOnlineMode();
                }

                countLabel.Text = "";
            }
            else
            {
                _parentView.Dispatcher.Invoke(ShowCannotConnectMessageBox);
            }
        }

        private void RetrieveEvents2()
        {
            RetrieveEvents2And3Guts(() => _kfInit.KFProt.GetNumEvents());
        }

        private void RetrieveEvents3()
        {
            RetrieveEvents2And3Guts(() => _kfInit.KFProt.GetEventLogIndex());
        }

        /// <summary>
        /// Shared start for firmware 1914 and above. The limit comes from the filter's MaxNumber
        /// when Apply Filter is checked, otherwise from a dialog, where -1 cancels. Online mode is
        /// then restarted. The lambda reads _kfInit only when invoked, so it uses the initialiser
        /// created by this restart.
        /// </summary>
        private void RetrieveEvents2And3Guts(Func<bool> kingfisherRequest)
        {
            var retrieveRequestAccepted = false;

            int numberUserRequestedInDialog;
            if (chkFilter.Checked)
            {
                numberUserRequestedInDialog = Info.Elfilter.MaxNumber;
            }
            else
            {
                numberUserRequestedInDialog = EventLogRetrieveOptionsForm.AskNumEvents();
                if (numberUserRequestedInDialog == -1)
                {
                    StopOnlineMode();
                    return;
                }
            }

            StopOnlineMode();
            if (StartOnlineMode())
            {
                _requestedRetrieval = true;
                // Stored for SimpleRetrieveEvents; the flag set just above lets DoNumEvents carry
                // on to fetch events.
                _retrievalRangeForEventId._numberOfEventsUserAskedForOrZeroForAll = (uint)numberUserRequestedInDialog;
                var getEventIndexOK = kingfisherRequest();
                if (!getEventIndexOK)
                {
                    StopOnlineMode();
                }
                else
                {
                    retrieveRequestAccepted = true;
                }
            }

            // The same cannot-connect message is shown whether connecting failed or the first
            // request could not be sent.
            if (!retrieveRequestAccepted)
            {
                _parentView.Dispatcher.Invoke(ShowCannotConnectMessageBox);
            }
        }

        /// <summary>
        /// With rows, binds the grid to the EventLogData table. Otherwise it unbinds and adds empty
        /// columns with the same names, because AdjustColumns and SetSortParameters look columns up
        /// by name. After a bind with data it sorts, expands all groups, and puts the current cell
        /// in the last row.
        /// </summary>
        private void UpdateEventLogData(DataSet ds)
        {
            var hasData = ds != null && ds.Tables["EventLogData"].Rows.Count > 0;
            if (hasData)
            {
                outlookGrid1.BindData(ds, "EventLogData");
            }
            else
            {
                outlookGrid1.BindData(null, null);
                outlookGrid1.Columns.Add("Image", "");
                outlookGrid1.Columns.Add("Date", "Date");
                outlookGrid1.Columns.Add("Id", "Id");
                outlookGrid1.Columns.Add("Time", "Time");
                outlookGrid1.Columns.Add("RTU", "RTU");
                outlookGrid1.Columns.Add("Name", "Name");
                outlookGrid1.Columns.Add("Value", "Intitial Value");
                outlookGrid1.Columns.Add("Flags", "Flags");
                outlookGrid1.Columns.Add("HexFlags", "Flags");
                outlookGrid1.Columns.Add("Type", "Type");
                outlookGrid1.Columns.Add("Priority", "Priority");
            }
            AdjustColumns();
            SetSortParameters();

            if (hasData)
            {
                outlookGrid1.Sort();
                outlookGrid1.ExpandAll();
                if (outlookGrid1.Rows.Count > 0)
                {
                    outlookGrid1.CurrentCell = outlookGrid1[0, outlookGrid1.Rows.Count - 1];
                }
            }
        }

        /// <summary>
        /// Groups rows by the hidden Date column, which holds the day names from GetDateName, and
        /// sorts within groups by Id second. If reading the saved sort settings throws, it falls
        /// back to column 1 ascending.
        /// </summary>
        private void SetSortParameters()
        {
            outlookGrid1.GroupTemplate.Column = outlookGrid1.Columns["Date"];
            try
            {
                // These saved values are written back by outlookGrid1_CellMouseUp.
                outlookGrid1.SortInGroupColumn = Settings.Default.EventsSortRowIndex;
                outlookGrid1.SortDirection = (ListSortDirection)Settings.Default.EventSortDirection;
            }
            catch
            {
                outlookGrid1.SortInGroupColumn = 1;
                outlookGrid1.SortDirection = ListSortDirection.Ascending;
            }
            outlookGrid1.GroupColumn = outlookGrid1.Columns["Date"].Index;
            outlookGrid1.SortInGroupColumn2 = outlookGrid1.Columns["Id"].Index;
        }

        /// <summary>
        /// Column widths are relative fill weights, apart from Image, which is fixed at 30 px. The
        /// Date and HexFlags columns are hidden. The Time header comes from RtuLocalTimeBrain.
        /// </summary>
        private void AdjustColumns()
        {
            var imageColumn = AdjustColumnNamed("Image", 30);
            imageColumn.Width = 30;
            imageColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            imageColumn.HeaderText = "";

            var dateColumn = AdjustColumnNamed("Date", 8);
            dateColumn.Visible = false;

            AdjustColumnNamed("Id", 10);

            var timeColumn = AdjustColumnNamed("Time", 24);
            var heading = Info.RtuLocalTimeBrain.GetTimestampColumnHeading();
            timeColumn.HeaderText = heading;

            AdjustColumnNamed("RTU", 9);
            AdjustColumnNamed("Name", 23);
            AdjustColumnNamed("Value", 23);
            AdjustColumnNamed("Flags", 8);
            var hexFlagsColumn = AdjustColumnNamed("HexFlags", 8);
            hexFlagsColumn.Visible = false;
            hexFlagsColumn.HeaderText = "Flags";
            AdjustColumnNamed("Type", 8);
            AdjustColumnNamed("Priority", 9);
        }

        /// <summary>
        /// Gives a column a fill weight, makes it resizable, and replaces its header cell with an
        /// image header cell padded 10 px on the right. The header text is reset to the column
        /// name, so callers that need other text set it afterwards.
        /// </summary>
        private DataGridViewColumn AdjustColumnNamed(string columnName, float fillWeight)
        {
            var column = outlookGrid1.Columns[columnName];

            column.FillWeight = fillWeight;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            column.Resizable = DataGridViewTriState.True;

            var headerCell = new DataGridViewImageColumnHeaderCell();
            headerCell.ImageBeforeValue = false;
            headerCell.ImagePadding = new Padding(0, 0, 10, 0);
            column.DefaultHeaderCellType = headerCell.GetType();
            column.HeaderCell = headerCell;
            column.HeaderText = columnName;

            return column;
        }

        /// <summary>
        /// Asks only for the event count. _requestedRetrieval false makes DoNumEvents show the
        /// count and stop.
        /// </summary>
        private void BtnCountClick(object sender, EventArgs e)
        {
            if (StartOnlineMode())
            {
                _requestedRetrieval = false;
                var getEventCountOK = _kfInit.KFProt.GetNumEvents();
                if (!getEventCountOK)
                {
                    StopOnlineMode();
                }
            }
            else
            {
                ShowCannotConnectMessageBox();
            }
        }

        /// <summary>
        /// Shows whatever has arrived so far and stops. Unsubscribing means later replies from the
        /// RTU are no longer handled.
        /// </summary>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            UpdateEventLogData(Info.ElDataSet);
            StopOnlineMode();
            ToolboxApplication.RootForm.SetStatusText("Cancelled");
        }

        /// <summary>
        /// Clears the log on the RTU after confirmation. The grid empties once the request is sent;
        /// the local rows are cleared when the RX_CLEAR reply arrives in EventProc.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(_parentView, "Are you sure you want to clear RTU Event Log?",
                    ToolboxApplication.PROGRAMNAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                DialogResult.Yes)
            {
                if (StartOnlineMode())
                {
                    var clearOK = _kfInit.KFProt.ClearEventLog();
                    if (clearOK)
                    {
                        UpdateEventLogData(null);
                    }
                    else
                    {
                        StopOnlineMode();
                    }

                    countLabel.Text = "";
                }
                else
                {
                    ShowCannotConnectMessageBox();
                }
            }
        }

        private void btnRetrieve_Click(object sender, EventArgs e)
        {
            // Only this button resets the NOMORE restart count; the restarts inside EventProc go
            // through RetrieveEvents and leave it as it is.
            _retrieveEventsAttempts = 0;
            RetrieveEvents();
        }

        /// <summary>
        /// Writes one CSV line per row of Info.ElData, with Time split into date and time columns.
        /// For example, a row with Id 7 at 14:05:07.250 on 3 March 2021 gives
        /// "7,03/03/2021,14:05:07.250,...". Name has trailing spaces trimmed and Value is wrapped
        /// in double quotes, while the other fields are written as they are. An IOException shows a
        /// message, and the writer is closed in every case.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (Info.ElDataSet.Tables["EventLogData"].Rows.Count == 0)
            {
                return;
            }

            var sb = new SaveFileDialog
                     {
                         Filter = @"CSV (Comma delimited) (*.csv)|*.csv|All files (*.*)|*.*",
                         FilterIndex = 1
                     };
            var res = sb.ShowDialog(ToolboxApplication.RootForm);
            if (res != DialogResult.OK)
            {
                return;
            }
            StreamWriter w = null;
            var fn = sb.FileName;

            try
            {
                w = new StreamWriter(fn);

                w.Write("Id,Date,Time,RTU,Name,Value,Flags,Type,Priority\r\n");

                foreach (var rrw in Info.ElData.Rows)
                {
                    var r = (DataRow)rrw;
                    var s = "";
                    s = s + r["Id"] + ',';
                    var t = Convert.ToDateTime(r["Time"]);
                    // The quoted separators keep '/' and ':' literal instead of taking the
                    // culture's date and time separators.
                    var dt = t.ToString("dd'/'MM'/'yyyy");
                    var tm = t.ToString("HH':'mm':'ss'.'fff");
                    s = s + dt + ",";
                    s = s + tm + ",";
                    s = s + r["RTU"] + ',';
                    var name = ((string)r["Name"]).TrimEnd();
                    s = s + name + ",";
                    s = s + "\"" + r["Value"] + "\",";
                    s = s + r["Flags"] + ',';
                    s = s + r["Type"] + ',';
                    s = s + r["Priority"] + "\r\n";
                    w.Write(s);
                }
            }
            catch (System.IO.IOException)
            {
                MessageBox.Show(_parentView, "Error while exporting event log.", ToolboxApplication.PROGRAMNAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }
        }

        private void dlg_EventLogScroll(object sender, EventLogScrollEventArgs e)
        {
            ScrollEventLog(e.Up);
        }

        /// <summary>
        /// Saves the current in-group sort column and direction after any mouse-up on a cell, so
        /// the next bind restores them.
        /// </summary>
        private void outlookGrid1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            Settings.Default.EventsSortRowIndex = outlookGrid1.SortInGroupColumn;
            Settings.Default.EventSortDirection = (int)outlookGrid1.SortDirection;
        }

        /// <summary>
        /// Opens a new message view for a double-clicked event row; a click outside the rows or on
        /// a group header does nothing. _elScrollDlg always points to the newest view, and that
        /// view's scroll requests move the selection.
        /// </summary>
        private void outlookGrid1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var clickRowNum = outlookGrid1.HitTest(e.X, e.Y).RowIndex;
            if (clickRowNum != -1)
            {
                var r = (OutlookGridRow)outlookGrid1.Rows[clickRowNum];
                if (!r.IsGroupRow)
                {
                    outlookGrid1.Rows[clickRowNum].Selected = true;
                    _elScrollDlg = new EventLogMsgView();
                    _elScrollDlg.EventLogScroll += dlg_EventLogScroll;
                    _elScrollDlg.Show();
                    _elScrollDlg.Event = r;
                }
            }
        }

        /// <summary>
        /// The right-click menu is shown at the mouse position on the grid.
        /// </summary>
        private void outlookGrid1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                _contmenu.Show(outlookGrid1, e.X, e.Y);
            }
        }


        /// <summary>
        /// Ends any running chain and unsubscribes from the root form before the components are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopOnlineMode();
                ToolboxApplication.RootForm.CommToRTUChanged -= CommToRTUChangedProc;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Designer layout: a top panel holding Apply Filter, Count, Filter, Retrieve, Export,
        /// Clear, Cancel and the count label, above the grid anchored to all sides. Cancel starts
        /// disabled, and StartOnlineMode enables it.
        /// </summary>
        protected void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(EventWorkspace));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 =
                new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 =
                new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 =
                new System.Windows.Forms.DataGridViewCellStyle();

            this.topButtonPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.countLabel = new System.Windows.Forms.Label();
            this.btnCount = new System.Windows.Forms.Button();
            this.chkFilter = new System.Windows.Forms.CheckBox();
            this.btnFilter = new System.Windows.Forms.Button();
            this.btnRetrieve = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.outlookGrid1 = new OutlookStyleControls.LargeOutlookGrid();
            this.topButtonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outlookGrid1)).BeginInit();
            this.SuspendLayout();
            this.topButtonPanel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.topButtonPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.topButtonPanel.Controls.Add(this.cancelButton);
            this.topButtonPanel.Controls.Add(this.countLabel);
            this.topButtonPanel.Controls.Add(this.btnCount);
            this.topButtonPanel.Controls.Add(this.chkFilter);
            this.topButtonPanel.Controls.Add(this.btnFilter);
            this.topButtonPanel.Controls.Add(this.btnRetrieve);
            this.topButtonPanel.Controls.Add(this.btnSave);
            this.topButtonPanel.Controls.Add(this.btnClear);
            this.topButtonPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topButtonPanel.ForeColor = System.Drawing.Color.Black;
            this.topButtonPanel.Location = new System.Drawing.Point(0, 0);
            this.topButtonPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.topButtonPanel.Name = "topButtonPanel";
            this.topButtonPanel.Size = new System.Drawing.Size(1067, 54);
            this.topButtonPanel.TabIndex = 1;
            this.cancelButton.Enabled = false;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cancelButton.ForeColor = System.Drawing.Color.Black;
            this.cancelButton.Location = new System.Drawing.Point(667, 12);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 28);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            this.countLabel.AutoSize = true;
            this.countLabel.Location = new System.Drawing.Point(780, 18);
            this.countLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.countLabel.Name = "countLabel";
            this.countLabel.Size = new System.Drawing.Size(0, 17);
            this.countLabel.TabIndex = 7;
            this.btnCount.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnCount.Location = new System.Drawing.Point(133, 12);
            this.btnCount.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnCount.Name = "btnCount";
            this.btnCount.Size = new System.Drawing.Size(100, 28);
            this.btnCount.TabIndex = 2;
            this.btnCount.Text = "Count";
            this.btnCount.UseVisualStyleBackColor = true;
            this.btnCount.Click += new System.EventHandler(this.BtnCountClick);
            this.chkFilter.AutoSize = true;
            this.chkFilter.Location = new System.Drawing.Point(21, 17);
            this.chkFilter.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chkFilter.Name = "chkFilter";
            this.chkFilter.Size = new System.Drawing.Size(100, 21);
            this.chkFilter.TabIndex = 1;
            this.chkFilter.Text = "Apply Filter";
            this.chkFilter.UseVisualStyleBackColor = true;
            this.btnFilter.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnFilter.ForeColor = System.Drawing.Color.Black;
            this.btnFilter.Location = new System.Drawing.Point(240, 12);
            this.btnFilter.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(100, 28);
            this.btnFilter.TabIndex = 3;
            this.btnFilter.Text = "Filter";
            this.btnFilter.UseVisualStyleBackColor = true;
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click_1);
            this.btnRetrieve.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRetrieve.ForeColor = System.Drawing.Color.Black;
            this.btnRetrieve.Location = new System.Drawing.Point(347, 12);
            this.btnRetrieve.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnRetrieve.Name = "btnRetrieve";
            this.btnRetrieve.Size = new System.Drawing.Size(100, 28);
            this.btnRetrieve.TabIndex = 4;
            this.btnRetrieve.Text = "Retrieve";
            this.btnRetrieve.UseVisualStyleBackColor = true;
            this.btnRetrieve.Click += new System.EventHandler(this.btnRetrieve_Click);
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnSave.Location = new System.Drawing.Point(453, 12);
            this.btnSave.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 28);
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "Export";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnClear.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnClear.ForeColor = System.Drawing.Color.Black;
            this.btnClear.Location = new System.Drawing.Point(560, 12);
            this.btnClear.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(100, 28);
            this.btnClear.TabIndex = 6;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            this.outlookGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.outlookGrid1.CollapseIcon = ((System.Drawing.Image)(resources.GetObject("outlookGrid1.CollapseIcon")));
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.outlookGrid1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.outlookGrid1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.outlookGrid1.DefaultCellStyle = dataGridViewCellStyle2;
            this.outlookGrid1.ExpandIcon = ((System.Drawing.Image)(resources.GetObject("outlookGrid1.ExpandIcon")));
            this.outlookGrid1.Location = new System.Drawing.Point(0, 58);
            this.outlookGrid1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.outlookGrid1.MultiSelect = false;
            this.outlookGrid1.Name = "outlookGrid1";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.outlookGrid1.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.outlookGrid1.Size = new System.Drawing.Size(1067, 680);
            this.outlookGrid1.StandardTab = true;
            this.outlookGrid1.TabIndex = 0;
            this.outlookGrid1.TabStop = false;
            this.outlookGrid1.CellMouseUp +=
                new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.outlookGrid1_CellMouseUp);
            this.outlookGrid1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.outlookGrid1_MouseDown);
            this.outlookGrid1.MouseDoubleClick +=
                new System.Windows.Forms.MouseEventHandler(this.outlookGrid1_MouseDoubleClick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.topButtonPanel);
            this.Controls.Add(this.outlookGrid1);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "EventWorkspace";
            this.Size = new System.Drawing.Size(1067, 738);
            this.topButtonPanel.ResumeLayout(false);
            this.topButtonPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outlookGrid1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Controls created in InitializeComponent.
        /// </summary>
        private Button btnClear;
        private Button btnCount;
        private Button btnFilter;
        private Button btnRetrieve;
        private Button btnSave;
        private Button cancelButton;
        private CheckBox chkFilter;
        private Label countLabel;
        private LargeOutlookGrid outlookGrid1;
        private Panel topButtonPanel;
    }
}
