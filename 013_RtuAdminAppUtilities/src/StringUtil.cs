using System;
using System.Drawing;
using System.Text;

namespace RtuAdmin.App.Utilities
{
    public static class StringUtil
    {
        /// <summary>
        /// Two upper-case hex digits, e.g. "0F".
        /// </summary>
        public static string ByteToHexString(byte value)
        {
            return value.ToString("X2");
        }

        /// <summary>
        /// Reads the digits that start at startIndex. Returns their value (0 when there are none)
        /// and gives the digits themselves in digits.
        /// </summary>
        public static int GetNumber(string text, int startIndex, out string digits)
        {
            int end = startIndex;
            while (end < text.Length && char.IsDigit(text[end]))
                end++;
            digits = startIndex < end ? text.Substring(startIndex, end - startIndex) : "";
            return digits.Length > 0 ? int.Parse(digits) : 0;
        }

        /// <summary>
        /// The number the text ends with, a leading '-' included ("x.57" gives 57), or
        /// Int32.MinValue when it ends with no digit.
        /// </summary>
        public static int GetEndNum(string text)
        {
            int start = EndNumStart(text);
            int value;
            if (start < text.Length && int.TryParse(text.Substring(start), out value))
                return value;
            return int.MinValue;
        }

        /// <summary>
        /// The text with the number it ends with replaced by value ("x.57", 3 gives "x.3").
        /// </summary>
        public static string ReplaceEndNum(string text, int value)
        {
            return text.Substring(0, EndNumStart(text)) + value;
        }

        /// <summary>
        /// The values joined by ", ", the last one by the given word, e.g. "1, 2 or 3".
        /// </summary>
        public static string StringFromArray(int[] values, string lastSeparator)
        {
            var text = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    text.Append(i == values.Length - 1 ? " " + lastSeparator + " " : ", ");
                text.Append(values[i]);
            }
            return text.ToString();
        }

        /// <summary>
        /// The font in the largest size from maxSize down to minSize (in steps of half a point)
        /// at which the text fits the area; minSize when none fits.
        /// </summary>
        public static Font AppropriateFont(Graphics g, float minSize, float maxSize, Size area, string text, Font font)
        {
            for (float size = maxSize; size > minSize; size -= 0.5f)
            {
                var candidate = new Font(font.FontFamily, size, font.Style);
                SizeF needed = g.MeasureString(text, candidate);
                if (needed.Width <= area.Width && needed.Height <= area.Height)
                    return candidate;
                candidate.Dispose();
            }
            return new Font(font.FontFamily, minSize, font.Style);
        }

        private static int EndNumStart(string text)
        {
            int start = text.Length;
            while (start > 0 && char.IsDigit(text[start - 1]))
                start--;
            if (start < text.Length && start > 0 && text[start - 1] == '-')
                start--;
            return start;
        }
    }
}
