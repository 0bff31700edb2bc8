using System;
using System.Drawing;
using System.Linq;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Text helpers for symbol and parameter names, packet display and fitted labels.
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// Two upper-case hex digits, e.g. 10 gives "0A".
        /// </summary>
        public static string ByteToHexString(byte value)
        {
            return value.ToString("X2");
        }

        /// <summary>
        /// Reads the decimal number that starts at index start and gives its digits in varType,
        /// e.g. "DNP12AI3" from 3 gives 12 and "12". Where no digit is there (a local name such
        /// as "DNPAI3") varType is empty and the number 0; callers tell the two forms apart by
        /// varType's length and step over it to the rest of the name.
        /// </summary>
        public static int GetNumber(string text, int start, out string varType)
        {
            int end = start;
            while (end < text.Length && char.IsDigit(text[end]))
            {
                end++;
            }

            varType = text.Substring(start, end - start);
            return varType.Length > 0 ? int.Parse(varType) : 0;
        }

        /// <summary>
        /// Lists the values for a message, e.g. {1, 2, 5} with "or" gives "1, 2 or 5".
        /// </summary>
        public static string StringFromArray(int[] values, string conjunction)
        {
            if (values.Length < 2)
            {
                return string.Join("", values);
            }

            return string.Join(", ", values.Take(values.Length - 1)) + " " + conjunction + " " + values.Last();
        }

        /// <summary>
        /// The signed number that ends the text, e.g. "x.57" gives 57 and "x.-3" gives -3;
        /// Int32.MinValue when the text does not end in one.
        /// </summary>
        public static int GetEndNum(string text)
        {
            int value;
            var start = EndNumStart(text);
            if (start == text.Length || !int.TryParse(text.Substring(start), out value))
            {
                return Int32.MinValue;
            }

            return value;
        }

        /// <summary>
        /// Puts the value in place of the number that ends the text, e.g. "x.57" with 3 gives "x.3".
        /// </summary>
        public static string ReplaceEndNum(string text, int value)
        {
            return text.Substring(0, EndNumStart(text)) + value;
        }

        /// <summary>
        /// The largest font between minSize and maxSize, in half points, that fits the text into
        /// the area; minSize when none does.
        /// </summary>
        public static Font AppropriateFont(Graphics g, float minSize, float maxSize, Size area, string text, Font font)
        {
            var size = maxSize;
            while (size > minSize)
            {
                using (var candidate = new Font(font.FontFamily, size, font.Style))
                {
                    var measured = g.MeasureString(text, candidate);
                    if (measured.Width <= area.Width && measured.Height <= area.Height)
                    {
                        break;
                    }
                }

                size -= 0.5f;
            }

            return new Font(font.FontFamily, Math.Max(size, minSize), font.Style);
        }

        private static int EndNumStart(string text)
        {
            int start = text.Length;
            while (start > 0 && char.IsDigit(text[start - 1]))
            {
                start--;
            }

            if (start < text.Length && start > 0 && text[start - 1] == '-')
            {
                start--;
            }

            return start;
        }
    }
}
