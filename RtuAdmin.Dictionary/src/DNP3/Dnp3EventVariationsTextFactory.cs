/*
 * Holds three lookup tables for event reporting. One gives readable descriptions of each event
 * variation number per type code; the other two give the frozen event and frozen static variation
 * numbers per type code and DataType. Each class builds its table once in a static constructor and
 * only reads it afterwards. Every number in the event lists of Dnp3AvailableEventVariationsFactory
 * has a description in the matching dictionary here, so those numbers can be turned into text for
 * the same type code.
 */
using System.Collections.Generic;

namespace RtuAdmin.Dictionary.DNP3
{
    public class Dnp3EventVariationsTextFactory    
    {
        /// <summary>
        /// Maps a type code to a dictionary from variation number to description. The variation
        /// numbers are keys, so gaps such as the absent 6 under "AI" simply have no entry.
        /// </summary>
        private static readonly Dictionary<string, IDictionary<int, string>> EventVariationsByType;

        static Dnp3EventVariationsTextFactory()
        {
            var binaryIn = new Dictionary<int, string>
                  {
                      {1, "Binary input change without time (variation 1)"},
                      {2, "Binary input change with time (variation 2)"},
                      {3, "Binary input change with relative time (variation 3)"}
                  };

            var analogIn = new Dictionary<int, string>
                  {
                      {1, "32-bit analog change event without time (variation 1)"},
                      {2, "16-bit analog change event without time (variation 2)"},
                      {3, "32-bit analog change event with time (variation 3)"},
                      {4, "16-bit analog change event with time (variation 4)"},
                      {5, "Short Floating Point Analog Change Event (Variation 5)"},
                      {7, "Short Floating Point Analog Change Event with Time (Variation 7)"}                     
                  };            
            
            var analogOut = new Dictionary<int, string>
                  {
                      {1, "32-bit analog output event without time (variation 1)"},
                      {2, "16-bit analog output event without time (variation 2)"},
                      {3, "32-bit analog output event with time (variation 3)"},
                      {4, "16-bit analog output event with time (variation 4)"},
                      {5, "Short floating point analog output event without time (Variation 5)"},
                      {7, "Short floating point analog output event with time (Variation 7)"}                      
                  };

            var counter = new Dictionary<int, string>
                  {
                      {1, "32-bit counter change event without time (variation 1)"},
                      {2, "16-bit counter change event without time (variation 2)"},
                      {5, "32-bit counter change event with time (variation 5)"},
                      {6, "16-bit counter change event with time (variation 6)"}
                  };

            var binaryOut = new Dictionary<int, string>
                  {
                      {1, "Binary output change without time (variation 1)"},
                      {2, "Binary output change with time (variation 2)"}
                  };

            // Points "FC" at the very dictionary used for "BC", so both codes return one shared
            // instance, and an entry added through one appears under the other.
            var frozCounter = counter;

            EventVariationsByType = new Dictionary<string, IDictionary<int, string>>
                           {
                               {"AI", analogIn},
                               {"AO", analogOut},
                               {"BI", binaryIn},
                               {"BO", binaryOut},
                               {"BC", counter},
                               {"FC", frozCounter},
                           };
        }

        /// <summary>
        /// Returns the stored dictionary itself, not a copy. For example, Create("BC")[5] gives the
        /// 32-bit counter-with-time text, and an unknown code throws KeyNotFoundException.
        /// </summary>
        public IDictionary<int, string> Create(string varType)
        {
            return EventVariationsByType[varType];
        }
    }

    /// <summary>
    /// Lists frozen event variation numbers under the same type codes and DataType pairs as the
    /// other variation tables, so a lookup that succeeds there also succeeds here.
    /// </summary>
    public class Dnp3AvailableFrozEventVariationsFactory
    {
        private static readonly IDictionary<string, IDictionary<DataType, int[]>> AvailableEventVariationsByType;

        static  Dnp3AvailableFrozEventVariationsFactory()
        {
            // Types without frozen variations get empty arrays rather than missing keys, so
            // Create("AI", DataType.IOPointD) returns a zero-length array instead of throwing.
            var analogInDType = new int[0];
            var analogInRType = new int[0];
            var analogOutDType = new int[0];
            var analogOutRType = new int[0];
            var binaryInType = new int[0];
            var binaryOutType = new int[0];
            // Only the counter codes carry numbers. BC and FC share this array, giving {1, 2, 5,
            // 6} for either.
            var counterType = new[] { 1, 2, 5, 6 };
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
        /// Returns the stored array, so a caller writing into the BC result also alters the FC
        /// result.
        /// </summary>
        public int[] Create(string varType, DataType dataType)
        {
            return AvailableEventVariationsByType[varType][dataType];
        }
    }

    /// <summary>
    /// Uses the same layout for frozen static variations, again empty for every type but the
    /// counters.
    /// </summary>
    public class Dnp3AvailableFrozStaticVariationsFactory
    {
        private static readonly IDictionary<string, IDictionary<DataType, int[]>> AvailableStaticVariationsByType;
       
        static Dnp3AvailableFrozStaticVariationsFactory()
        {
            var analogInDType = new int[0];
            var analogInRType = new int[0];
            var analogOutDType = new int[0];
            var analogOutRType = new int[0];
            var binaryInType = new int[0];
            var binaryOutType = new int[0];
            // The counter list here runs to {1, 2, 5, 6, 9, 10}, two entries longer than the
            // frozen event list, and BC and FC share it.
            var counterType = new[] { 1, 2, 5, 6, 9, 10};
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

            AvailableStaticVariationsByType = new Dictionary<string, IDictionary<DataType, int[]>>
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
        /// Reads both levels directly. Create("FC", DataType.IOPointD) returns the six-element
        /// array, and a DataType the type code lacks, such as IOPointB under "BC", throws
        /// KeyNotFoundException.
        /// </summary>
        public int[] Create(string varType, DataType dataType)
        {
            return AvailableStaticVariationsByType[varType][dataType];
        }
    }
}
