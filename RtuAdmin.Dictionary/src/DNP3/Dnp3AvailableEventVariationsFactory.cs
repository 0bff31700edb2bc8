/*
 * Answers which event variation numbers a point type may use, keyed first by a short type code
 * ("AI", "AO", "BI", "BO", "BC", "FC") and then by the DataType of the point. A static constructor
 * fills one shared two-level table once, before first use. Create only reads that table, so every
 * instance sees the same arrays.
 */
using System.Collections.Generic;

namespace RtuAdmin.Dictionary.DNP3
{
    public class Dnp3AvailableEventVariationsFactory
    {
        private static readonly IDictionary<string, IDictionary<DataType,int[]>> AvailableEventVariationsByType;

        static Dnp3AvailableEventVariationsFactory()
        {
            var analogInDType = new[] {1, 2, 3, 4};
            var analogInRType = new[] { 5, 7 };
            var analogOutDType = new[] { 1, 2, 3, 4 };
            var analogOutRType = new[] { 5, 7 };
            var counterType = new[] { 1, 2, 5, 6 };
            var binaryInType = new[] { 1, 2, 3 };
            var binaryOutType = new[] { 1, 2 };
            // This shares one array instance with counterType, so a change to either array's
            // contents shows up under both "BC" and "FC".
            var frozCounterType = counterType;                       
            
            var analogInVariationsByReftype = new Dictionary<DataType, int[]>
            {
                {DataType.IOPointD, analogInDType},
                {DataType.IOPointR, analogInRType}            
            };

            var analogOutVariationsByReftype = new Dictionary<DataType, int[]>
            {
                { DataType.IOPointD, analogOutDType},
                { DataType.IOPointR, analogOutRType}
            };

            AvailableEventVariationsByType = new Dictionary<string, IDictionary<DataType, int[]>>
            {
                {"AI", analogInVariationsByReftype },
                {"AO", analogOutVariationsByReftype},
                { "BI", new Dictionary<DataType, int[]> {{DataType.IOPointB, binaryInType}}},
                { "BO",  new Dictionary<DataType, int[]> {{DataType.IOPointB, binaryOutType}}},
                { "BC",  new Dictionary<DataType, int[]> {{DataType.IOPointD, counterType}}},
                { "FC",  new Dictionary<DataType, int[]> {{DataType.IOPointD, frozCounterType}}}
            };
        }

        /// <summary>
        /// Indexes both levels with no fallback. Create("AI", DataType.IOPointR) returns {5, 7},
        /// while Create("BI", DataType.IOPointD) throws KeyNotFoundException because "BI" holds
        /// only IOPointB. The array returned is the stored one, so writing into it changes what
        /// later calls return.
        /// </summary>
        public int[] Create(string varType, DataType dataType)
        {
            return AvailableEventVariationsByType[varType][dataType];
        }
    }
}
