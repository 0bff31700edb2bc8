/*
 * Holds the editable scaling of one analog channel of a module: min and max limits stored as
 * doubles, units text, and the channel offset. It also exposes read-through values from the module
 * and its linked I/O symbol: ids, slot, channel name, and whether the point is real-typed.
 */
using RtuAdmin.App.Modules;
using RtuAdmin.App.Isagraf;

namespace RtuAdmin.App.IoScaling
{
    public class IoScalingItem
    {
        private readonly ToolboxIoSymbol _ioSymbol;

        private readonly Module _module;

        /// <summary>
        /// The constructor always replaces this initial value with the module's DefaultMaxAiAo; the
        /// min starts at 0.
        /// </summary>
        private double _maxValue = 32768;

        private int _offset;

        private double _minValue;

        private string _units = "";

        public IoScalingItem(Module module, ToolboxIoSymbol ioSymbol, int offset)
        {
            _module = module;
            _offset = offset;
            _maxValue = _module.DefaultMaxAiAo;
            _ioSymbol = ioSymbol;
        }

        public int Card => _module.ComponentNumber;

        public int ComponentId => _module.Id;

        public ToolboxIoSymbol IoSymbol => _ioSymbol;

        /// <summary>
        /// False when there is no I/O symbol; otherwise it compares the symbol's RefDefType with 4
        /// and with the data set's IoPoint_R.
        /// </summary>
        public bool IsReal => Symbol != null && (Symbol.RefDefType == 4 || Symbol.RefDefType == Symbol.IsaDataSet.IoPoint_R);

        public double MaxValueDouble
        {
            get => _maxValue;
            set => _maxValue = value;
        }

        public int MaxValueInt
        {
            // The int views truncate the stored double on read, so 99.9 reads as 99; setting an
            // int stores it exactly as a double.
            get => (int)_maxValue;
            set => _maxValue = value;
        }

        public double MinValueDouble
        {
            get => _minValue;
            set => _minValue = value;
        }

        public int MinValueInt
        {
            get => (int)_minValue;
            set => _minValue = value;
        }

        public string Name
        {
            get
            {
                // Built from the module's point table: the I/O name, a space, then the channel
                // number for this offset.
                var number = _module.ModPoints.GetChannelNum(Offset);
                var ioName = _module.ModPoints.GetIoName(_offset);
                return ioName + " " + number;
            }
        }

        public int Offset
        {
            get => _offset;
            set => _offset = value;
        }

        public int Slot => _module.GetSlotNumber();

        /// <summary>
        /// Card modules report their component number; others report their slot number.
        /// </summary>
        public int SlotCard => _module.IsCard() ? Card : Slot;

        public ToolboxSymbol Symbol
        {
            get
            {
                ToolboxSymbol symbol = null;
                // Stays null when the item was created without an I/O symbol.
                if (_ioSymbol != null) { symbol = _ioSymbol.ToolSym; }
               
                return symbol;
            }
        }

        public Module TheModule => _module;

        public string Units
        {
            get => _units;
            set => _units = value;
        }
    }
}
