/*
 * Bundles what an event log view works with: a table of event rows held in a data set, a filter,
 * and a local time helper, all created in the constructor. Init puts the table into the data set
 * and defines its columns. Time is a DateTime, RTU, Flags, Type and Priority are ints, Id is a
 * uint, and the remaining columns are strings.
 */
#region U2003 - using

using System.Data;
using Zalnemex.Protocols.Kf.Kingfisher;
using RtuAdmin.App.RtuTimeZone;

#endregion

namespace RtuAdmin.App.EventLog
{
    public class EventLogInfo
    {
        public readonly DataTable ElData;
        public readonly DataSet ElDataSet;
        public readonly EventLogFilter Elfilter;
        public readonly RtuLocalTimeBrain RtuLocalTimeBrain;


        public EventLogInfo()
        {
            ElData = new DataTable("EventLogData");
            ElDataSet = new DataSet();
            Elfilter = new EventLogFilter();
            RtuLocalTimeBrain = new RtuLocalTimeBrain();

            Init();
        }


        private void Init()
        {
            ElDataSet.Tables.Add(ElData);

            ElData.Columns.Add(new DataColumn("Image", typeof(string)));
            ElData.Columns.Add(new DataColumn("Date", typeof(string)));

            var idColumn = new DataColumn("Id", typeof(uint));
            // A unique column makes the table throw when a row is added with an Id that already
            // exists, so each event can appear only once.
            idColumn.Unique = true;
            ElData.Columns.Add(idColumn);

            ElData.Columns.Add(new DataColumn("Time", typeof(System.DateTime)));
            ElData.Columns.Add(new DataColumn("RTU", typeof(int)));
            ElData.Columns.Add(new DataColumn("Name", typeof(string)));
            ElData.Columns.Add(new DataColumn("Value", typeof(string)));
            ElData.Columns.Add(new DataColumn("Flags", typeof(int)));

            // Kept alongside the numeric Flags column as text.
            ElData.Columns.Add(new DataColumn("HexFlags", typeof(string)));
            ElData.Columns.Add(new DataColumn("Type", typeof(int)));
            ElData.Columns.Add(new DataColumn("Priority", typeof(int)));
        }
    }
}
