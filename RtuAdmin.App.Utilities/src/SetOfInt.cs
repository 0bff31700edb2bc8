/*
 * Holds a set of distinct integers kept in ascending order and converts it to and from
 * comma-separated text, so adding 5, 2 and 5 yields "2,5".
 */
using System.Collections.Generic;
using System.Text;

namespace RtuAdmin.App.Utilities
{
    public class SetOfInt
    {
        readonly SortedSet<int> _sortedSet = new SortedSet<int>();

        public void Add(int member)
        {
            _sortedSet.Add(member);
        }

        public string ToCommaSeparated()
        {
            StringBuilder sb = new StringBuilder();

            foreach (int val in _sortedSet)
            {
                if (sb.Length > 0)
                    sb.Append(",");
                sb.Append(val);
            }
            return sb.ToString();
        }

        public static SetOfInt FromCommaSeparated(string commaSeparatedInts)
        {

            SetOfInt set = new SetOfInt();

            if (!string.IsNullOrEmpty(commaSeparatedInts))
            {
                string[] splitted = commaSeparatedInts.Split(',');
                foreach (string str in splitted)
                {
                    // Blank pieces are skipped, so "1,,3" and a trailing comma are accepted.
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        // int.Parse allows surrounding whitespace but throws FormatException on
                        // any other non-numeric piece.
                        var val = int.Parse(str);
                        set.Add(val);
                    }
                }
            }

            return set;
        }
    }
}
