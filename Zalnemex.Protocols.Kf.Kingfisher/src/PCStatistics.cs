namespace Zalnemex.Protocols.Kf.Kingfisher
{
    /// <summary>
    /// Class to encaspulate the transmit/received results of the stats request 
    /// </summary>
    public static class PCStatistics
    {
        /// <summary>
        /// Running totals of four transmit/receive counters.
        /// </summary>
        private static readonly int[] _txrxStat = new int[4];

        /// <summary>
        /// transmit/received results array of the stats request
        /// </summary> 
        public static int[] TxRxStat
        {
            // The live array is returned, so callers read it outside the lock.
            get
            {
                lock (typeof(PCStatistics))
                {
                    return _txrxStat;
                }
            }

            /// <summary>
            /// Increases array results accordingly after a transmit/recieved stats request
            /// </summary>
            set
            {
                // The setter adds to the totals instead of replacing them. value must hold at
                // least 4 elements.
                lock (typeof(PCStatistics))
                {
                    _txrxStat[0] += value[0];
                    _txrxStat[1] += value[1];
                    _txrxStat[2] += value[2];
                    _txrxStat[3] += value[3];
                }
            }
        }

        /// <summary>
        /// reset results of the stats request array
        /// </summary>
        public static void Reset()
        {
            // This runs without the lock that the getter and setter take.
            for (var i = 0; i < _txrxStat.Length; i++)
			    _txrxStat[i] = 0;
        }
    }
}
