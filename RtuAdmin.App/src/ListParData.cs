/*
 * Describes one numbered parameter: its type, name, starting value, a map from integer values to
 * strings, low and high bounds, and optional drop-down entries. It also holds two Control
 * references, which no constructor sets. A separate EventArgs type carries a parameter number
 * together with a value.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace RtuAdmin.App
{
    public class ListParData
    {
        public Control _EnterCtrl;
        public Int32 _InitValue;
        public String _Name;
        public Control _NameCtrl;
        public Int32 _ParNumber;
        public ListParType _ParType;

        public Int32 _ParValHigh;
        public Int32 _ParValLow;

        public Dictionary<Int32, String> _dictVal;

        public String[] _dropDownVal = null;

        public ListParData() { }
        /// <summary>
        /// This constructor leaves _ParValLow and _ParValHigh at zero and _dropDownVal null.
        /// </summary>
        public ListParData(Int32 ParNumber, ListParType ParType, String Name, Int32 InitValue, Dictionary<Int32, String> dictVal)
        {
            _ParNumber = ParNumber;
            _ParType = ParType;
            _Name = Name;
            _InitValue = InitValue;
            _dictVal = dictVal;
        }

        /// <summary>
        /// Forwards to the eight-argument constructor, passing null for the drop-down values.
        /// </summary>
        public ListParData(Int32 ParNumber, ListParType ParType, String Name, Int32 InitValue, Dictionary<Int32, String> dictVal, Int32 ParValLow, Int32 ParValHigh)
            : this(ParNumber, ParType, Name, InitValue, dictVal, ParValLow, ParValHigh, null)
        {
        }

        public ListParData(Int32 ParNumber, ListParType ParType, String Name, Int32 InitValue, Dictionary<Int32, String> dictVal, Int32 ParValLow, Int32 ParValHigh, String[] dropDownVal)
        {
            _ParNumber = ParNumber;
            _ParType = ParType;
            _Name = Name;
            _InitValue = InitValue;
            _dictVal = dictVal;
            _ParValLow = ParValLow;
            _ParValHigh = ParValHigh;
            _dropDownVal = dropDownVal;
        }
    }

    /// <summary>
    /// Both fields start at zero, because no constructor is declared to set them.
    /// </summary>
    public class ListParEventArgs : EventArgs
    {
        public Int32 ParNumber;
        public Int32 ParValue;
    }
}
