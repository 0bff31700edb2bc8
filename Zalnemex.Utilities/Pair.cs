namespace Zalnemex.Utilities
{
    /// <summary>
    /// Two related values, e.g. the source and destination id of a copied item.
    /// </summary>
    public class Pair
    {
        public object Src { get; set; }
        public object Dest { get; set; }
    }

    /// <summary>
    /// Two related values of given types.
    /// </summary>
    public class Pair<TSrc, TDest>
    {
        public Pair()
        {
        }

        public Pair(TSrc src, TDest dest)
        {
            Src = src;
            Dest = dest;
        }

        public TSrc Src { get; set; }
        public TDest Dest { get; set; }

        public string SrcStr
        {
            get { return Src == null ? "" : Src.ToString(); }
        }

        public string DestStr
        {
            get { return Dest == null ? "" : Dest.ToString(); }
        }
    }
}
