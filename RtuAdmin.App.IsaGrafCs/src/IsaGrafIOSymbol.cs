/*
 * Wraps one row of the data set's IO symbols table, exposing its columns as typed properties and
 * linking the row to its symbol and device. One constructor wraps an existing row and looks up the
 * symbol through that row's RefSymbols. The other builds a new row with unit gains, a zero float
 * offset and an order after the existing rows, then adds it to the table. Delete removes the
 * linked symbol and deletes the row.
 */
using System.Data;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.IsaGrafCs
{
    public class IsaGrafIoSymbol
    {
        // Fields ................................................................................ 

        private readonly DataRow _ioSymbolsRow;
        protected readonly IIsaGrafDataSet _isaDataSet;
        private readonly ILogger _logger;
        protected readonly IsaGrafSymbol _symbol;


        // Constructors ............................................................................... 

        public IsaGrafIoSymbol(IIsaGrafDataSet isaDataSet, DataRow ioRow, ILogger logger)
        {
            _isaDataSet = isaDataSet;
            // The row must be stored before the symbol lookup below, because RefSymbols reads its
            // value from this row.
            _ioSymbolsRow = ioRow;
            _logger = logger;
            _symbol = new IsaGrafSymbol(isaDataSet, RefSymbols, _logger);
            // A symbol whose Row is null is treated as missing, so Symbol stays null and Name
            // falls back to "???".
            if (_symbol.Row == null)
            {
                _symbol = null;
            }
        }

        public IsaGrafIoSymbol(int refSymbols, int refInstance, int offset, int chanNum, int refDevice, IIsaGrafDataSet isaData)
        {
            _isaDataSet = isaData;
            _symbol = new IsaGrafSymbol(isaData, refSymbols, _logger);
            if (_symbol.Row == null)
            {
                _symbol = null;
            }
            // NewRow gives a detached row that has the table's schema. The setters below fill it
            // in before Rows.Add attaches it, so the table only ever sees the completed row.
            _ioSymbolsRow = isaData.TblIOSymbols.NewRow();
            RefSymbols = refSymbols;
            Gaina = 1;
            Gainaf = 1;
            Gainb = 1;
            Gainbf = 1.0f;
            Offsetf = 0.0f;
            // Offset combines the base and the channel: offset 64 with chanNum 3 stores 67, while
            // PhysicalOrder keeps the channel alone (3).
            Offset = offset + chanNum;
            RefConvFunction = 0;
            RefInstance = refInstance;
            // Order is one above the value DbTable.MaxOrder returns for the IO symbols table,
            // which places the new row after the existing ones.
            Order = DbTable.MaxOrder(isaData.TblIOSymbols) + 1;
            RefDevice = refDevice;
            PhysicalOrder = chanNum;
            isaData.TblIOSymbols.Rows.Add(_ioSymbolsRow);
        }


        // Properties .................................................................... 

        private int Gaina
        {
            // These accessors unbox the column value directly, so a DBNull or a column of another
            // type throws InvalidCastException.
            get { return ((int)(_ioSymbolsRow["Gaina"])); }
            set { _ioSymbolsRow["Gaina"] = value; }
        }


        private int Gainaf
        {
            get { return ((int)(_ioSymbolsRow["Gainaf"])); }
            set { _ioSymbolsRow["Gainaf"] = value; }
        }


        private int Gainb
        {
            get { return ((int)(_ioSymbolsRow["Gainb"])); }
            set { _ioSymbolsRow["Gainb"] = value; }
        }


        private float Gainbf
        {
            get { return ((float)(_ioSymbolsRow["Gainbf"])); }
            set { _ioSymbolsRow["Gainbf"] = value; }
        }


        public IsaGrafDevice IsaDevice
        {
            // The device is looked up again on each read from the current RefDevice, so it follows
            // later changes to that column.
            get { return (_isaDataSet.IsaDevices.GetFromRefDevice(RefDevice)); }
        }


        public string Name
        {
            get
            {
                // With no linked symbol, the getter returns "???" and the setter does nothing.
                if (Symbol != null)
                    return (Symbol.Name);
                return ("???");
            }
            set
            {
                if (Symbol != null)
                {
                    Symbol.Name = value;
                }
            }
        }


        public int Offset
        {
            get { return ((int)(_ioSymbolsRow["Offset"])); }
            set { _ioSymbolsRow["Offset"] = value; }
        }


        private float Offsetf
        {
            get { return ((float)(_ioSymbolsRow["Offsetf"])); }
            set { _ioSymbolsRow["Offsetf"] = value; }
        }


        public int Order
        {
            get { return (int)_ioSymbolsRow["Order"]; }
            set { _ioSymbolsRow["Order"] = value; }
        }


        public int PhysicalOrder
        {
            get { return (int)_ioSymbolsRow["PhysicalOrder"]; }
            set { _ioSymbolsRow["PhysicalOrder"] = value; }
        }


        public int RefConvFunction
        {
            get { return ((int)(_ioSymbolsRow["RefConvFunction"])); }
            set { _ioSymbolsRow["RefConvFunction"] = value; }
        }


        public int RefDevice
        {
            get { return ((int)(_ioSymbolsRow["RefDevice"])); }
            set { _ioSymbolsRow["RefDevice"] = value; }
        }


        public int RefInstance
        {
            get
            {
                int refInst = 0;
                // Unlike the other columns, RefInstance tolerates a null row: reads give 0 and
                // writes are dropped.
                if (_ioSymbolsRow != null)
                {
                    refInst = (int)_ioSymbolsRow["RefInstance"];
                }
                return refInst;
            }
            set
            {
                if (_ioSymbolsRow != null)
                {
                    _ioSymbolsRow["RefInstance"] = value;
                }
            }
        }


        public int RefSymbols
        {
            get { return ((int)(_ioSymbolsRow["RefSymbols"])); }
            set { _ioSymbolsRow["RefSymbols"] = value; }
        }


        public DataRow Row
        {
            get { return _ioSymbolsRow; }
        }


        public IsaGrafSymbol Symbol
        {
            get { return _symbol; }
        }


        // Methods ............................................................................. 

        public virtual void Delete()
        {
            if (_isaDataSet != null)
            {
				// The symbol is deleted only when both it and the data set's symbol collection
				// exist. Otherwise the state is traced, and the row is still deleted below.
				if( _symbol != null && _isaDataSet.Symbols != null )
                    _isaDataSet.Symbols.Delete(_symbol);
                else
                    _logger?.Trace( "_symbol=" + _symbol + "   _isadataSet.Symbols=" + _isaDataSet.Symbols);
                // DataRow.Delete drops a newly added row outright and marks an existing row
                // Deleted. Either way the row no longer appears in IsaGrafIoSymbols.GetRows, which
                // selects only current rows.
                if (_ioSymbolsRow != null)
                    _ioSymbolsRow.Delete();
                else
                    _logger.Debug("_ioSymbolsRow=null");
            }
            else
            {
                _logger.Warn("What is null in IsaGrafIOSymbols.Delete()?");
            }
        }
    }
}
