// Stand-in: a small working replacement for the OutlookGrid companion files (the third-party
// CodeProject OutlookGrid), written from its callers. Compiled into the OutlookStyleControls library.
namespace OutlookStyleControls
{
    /// <summary>
    /// Groups rows by the first letter of the group-column text.
    /// </summary>
    public class OutlookGridAlphabeticGroup : OutlookgGridDefaultGroup
    {
        public override string Text
        {
            get { return string.Format("Alphabetic: {0} ({1})", Letter(val), itemCount == 1 ? "1 item" : itemCount + " items"); }
            set { text = value; }
        }

        public override object Clone()
        {
            return new OutlookGridAlphabeticGroup
            {
                column = column,
                val = val,
                collapsed = collapsed,
                text = text,
                height = height
            };
        }

        public override int CompareTo(object obj)
        {
            var group = obj as IOutlookGridGroup;
            return string.Compare(Letter(val), Letter(group != null ? group.Value : obj));
        }

        private static string Letter(object value)
        {
            string s = value == null ? "" : value.ToString();
            return s.Length == 0 ? "" : s.Substring(0, 1).ToUpper();
        }
    }
}
