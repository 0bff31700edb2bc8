/*
 * Operates on all IO symbol rows of one device instance (RefInstance), read from the data set in
 * Offset order. Rows are wrapped as IsaGrafIoSymbol objects when asked for. Delete removes the
 * rows on one 64-offset card, then UpdatePhysicalChannels renumbers the rest 1..n and rewrites
 * each linked symbol's wiring name from that number. The static helpers build wiring names and
 * gather IO rows by direction and definition type.
 */
using System.Collections.Generic;
using System;
using System.Data;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.IsaGrafCs
{
    public class IsaGrafIoSymbols
    {
        // Fields ........................................................................... 

        protected readonly IIsaGrafDataSet IsaDataSet;
        protected readonly int RefInstance;
        /// <summary>
        /// Created once in the static constructor. It is passed to every IsaGrafIoSymbol built here
        /// and is also used by the static helpers.
        /// </summary>
        private static readonly ILogger StaticLogger;


        // Constructors ........................................................................... 

        static IsaGrafIoSymbols()
        {
            StaticLogger = ZenmezoLogger.GetRootLogger("Static.IsaSymbols");
        }


        public IsaGrafIoSymbols( int refInstance, IIsaGrafDataSet isaData)
        {
            IsaDataSet = isaData;
            RefInstance = refInstance;
        }


        // Methods ................................................................... 

        public void Delete(int cardNum)
        {
            // Each card covers 64 consecutive offsets: card 2 covers 128 through 191 inclusive.
            int firstOffset = cardNum * 64;
            int lastOffset = firstOffset + 63;

            IsaGrafIoSymbol[] ios = GetIoSymbols();
            if (ios != null)
            {
                foreach (IsaGrafIoSymbol io in ios)
                {
                    if ((io.Offset >= firstOffset) && (io.Offset <= lastOffset))
                    {
                        io.Delete();
                    }
                }
                // Renumbering runs only when the instance had rows. It reads the rows again, so
                // the rows just deleted are left out.
                UpdatePhysicalChannels();
            }
        }


        public IsaGrafIoSymbol[] GetIoSymbols()
        {
            DataRow[] rows = GetRows();
            return (GetIoSymbols(rows, IsaDataSet));
        }


        private static IsaGrafIoSymbol[] GetIoSymbols(DataRow[] rows, IIsaGrafDataSet isaDataSet)
        {
            // Returns null, not an empty array, when there are no rows, and the callers here check
            // for null.
            IsaGrafIoSymbol[] returnIos = null;
            if ((rows != null) && (rows.Length > 0))
            {
                returnIos = new IsaGrafIoSymbol[rows.Length];
                int i = 0;
                foreach (DataRow row in rows)
                {
                    returnIos[i] = new IsaGrafIoSymbol(isaDataSet, row, StaticLogger);
                    i++;
                }
            }
            return (returnIos);
        }


        public DataRow[] GetRows()
        {
            string filter = "RefInstance = " + RefInstance;
            // Rows come sorted by Offset and filtered with DataViewRowState.CurrentRows, which
            // leaves out rows marked Deleted. UpdatePhysicalChannels numbers the channels in this
            // order.
            DataRow[] rows = IsaDataSet.TblIOSymbols.Select(filter, "Offset", DataViewRowState.CurrentRows);
            return (rows);
        }


        protected string MakeWiringName(IsaGrafDevice isaDevice, int chanNum)
        {
            var wiringName = MakeWiringName(isaDevice, chanNum, IsaDataSet, RefInstance);
            return (wiringName);
        }

        public static string MakeWiringName(IsaGrafDevice isaDevice, int chanNum, IIsaGrafDataSet isaSet, int refInstance)
        {
            // An input device whose instance row has Index 2, with channel 5, gives "IU2.4": the
            // channel part is zero-based while chanNum is one-based. Any direction other than
            // input uses "QU". Null is returned and an error logged when no instance row matches.
            string dirLetter = (isaDevice.Direction == DataDirection.INPUTDIRECTION) ? "IU" : "QU";
            DataRow row = DbTable.Find(isaSet.TblInstOfDevice, "RefInstance", refInstance);
            string wiringName = null;
            if (row != null)
            {
                int instIndex = (int)(row["Index"]);
                int channelIndex = chanNum - 1;
                wiringName = string.Format("{0}{1}.{2}", dirLetter, instIndex, channelIndex);
            }
            else
            {
                StaticLogger.Error( "Cannot find instance of device {0} while making wiring name.", refInstance);
            }
            return (wiringName);
        }


        public void UpdatePhysicalChannels()
        {
            IsaGrafIoSymbol[] ios = GetIoSymbols();
            if (ios != null)
            {
                // Channels follow sort position, not Offset: rows at offsets 0, 1 and 5 get
                // PhysicalOrder 1, 2 and 3 and wiring suffixes .0, .1 and .2. An IO row with no
                // symbol still gets its PhysicalOrder, and a missing wiring name is stored as an
                // empty string.
                for (int channel = 1; channel <= ios.Length; channel++)
                {
                    IsaGrafIoSymbol io = ios[channel - 1];
                    io.PhysicalOrder = channel;
                    IsaGrafSymbol sym = IsaDataSet.Symbols.Get(io.RefSymbols);
                    if (sym != null)
                    {
                        IsaGrafDevice isaDev = IsaDataSet.IsaDevices.GetFromRefDevice(io.RefDevice);
                        string wiringName = MakeWiringName(isaDev, channel);
                        if (wiringName == null)
                        {
                            wiringName = "";
                        }
                        sym.Wiring = wiringName;
                    }
                }
            }
        }


        protected static DataRow[] FindAllRows(IIsaGrafDataSet isaDataSet, DataDirection refDirection, int refDefType)
        {
            DataRow[] retRows = null;
            LinkedList<DataRow> iosymRows = new LinkedList<DataRow>();
            // Collects the IO rows for every symbol with the given direction and definition type,
            // in symbol order. Any exception is caught and the rows gathered so far are returned,
            // so the result is never null and is empty when nothing matched.
            try
            {
                string filter = "RefDirection = " + (int)refDirection + " AND RefDefType = " + refDefType;
                retRows = isaDataSet.TblSymbols.Select(filter);
                if ((retRows != null) && (retRows.Length > 0))
                {
                    for (int i = 0; i < retRows.Length; i++)
                    {
                        string filter2 = "RefSymbols = " + (int)retRows[i]["RefSymbols"];
                        DataRow[] iosymsymRows = isaDataSet.TblIOSymbols.Select(filter2);
                        foreach (DataRow newRow in iosymsymRows)
                        {
                            iosymRows.AddLast(newRow);
                        }
                    }
                }
            }
            catch( Exception )
            {
            }
            var rows = new DataRow[iosymRows.Count];
            iosymRows.CopyTo(rows, 0);
            return (rows);
        }
    }
}
