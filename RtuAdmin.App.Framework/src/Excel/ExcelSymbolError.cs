/*
 * Holds the details of one bad value found for a symbol, with read-only string properties that
 * present them as display fields.
 */
namespace RtuAdmin.App.Framework.Excel
{
    public class ExcelSymbolError
    {
        public int RowNumber;
        public string BadFieldName = "";
        public string BadValue = "";
        public string Message = "";
        public string SymbolName = "";

        public ExcelSymbolError(string symbolName, string badFieldName, object badValue, string message)
        {
            SymbolName = symbolName;
            BadFieldName = badFieldName;
            // A null value is stored as the text "null", so BadValue is never null after
            // construction. RowNumber is not set here and stays 0 until assigned.
            BadValue = badValue == null ? "null" : badValue.ToString();
            Message = message;
        }

        /// <summary>
        /// Gives "name = value", for example "Scale = 2" for field "Scale" and value 2, or an empty
        /// string when either part is null.
        /// </summary>
        public string ErrorField
        {
            get
            {
                if (BadFieldName == null || BadValue == null) return "";
                return BadFieldName + " = " + BadValue;
            }
        }

        public string MessageField
        {
            get { return Message; }
        }

        public string RowField
        {
            get { return RowNumber.ToString(); }
        }

        public string VariableField
        {
            get { return SymbolName; }
        }
    }
}
