using System;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Migration.Migrators
{
    internal class Dnp3InsertRefDefTypeMigratorBase
    {
        protected string[] _values;

        public Dnp3InsertRefDefTypeMigratorBase(string[] values)
        {
            _values = values;
        }

        /// <summary>
        /// Writes the data type code into the field at index, first padding a shorter list with
        /// empty fields so that the field exists.
        /// </summary>
        protected void FixDataType(int index, DataType dataType)
        {
            if (_values.Length <= index)
            {
                Array.Resize(ref _values, index + 1);
            }
            _values[index] = ((int) dataType).ToString();
        }

        /// <summary>
        /// Joins the values with commas; a trailing empty field is lost, so ["1","2",""] becomes
        /// "1,2" rather than "1,2,".
        /// </summary>
        protected string RebuildParamString()
        {
            string str = "";

            foreach (var s in _values)
            {
                str += s + ",";
            }

            str = str.TrimEnd(new[] { ',' });

            return str;
        }
    }
}
