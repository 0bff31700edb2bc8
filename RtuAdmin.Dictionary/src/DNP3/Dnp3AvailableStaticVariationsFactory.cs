/*
 * Answers which static variation numbers a point type may use. It has the same two-level shape and
 * the same six type codes as the event table beside it, but shorter lists, such as only {5} for
 * real analog inputs and {3} for real analog outputs. The table is built once in the static
 * constructor and shared by every instance.
 */
using System.Collections.Generic;

namespace RtuAdmin.Dictionary.DNP3
{
    public class Dnp3AvailableStaticVariationsFactory
    {
        private static readonly Dictionary<string, IDictionary<DataType, int[]>> AvailableStaticVariationsByType;

        static Dnp3AvailableStaticVariationsFactory()
        {
            var analogInDType = new[] { 1, 2, 3, 4};
            var analogInRType = new[] { 5 };
            var analogOutDType = new[] {1, 2};
            var analogOutRType = new[] {3};
            var counterType = new[] { 1, 2, 5, 6 };
            var binaryOutType = new[] { 1, 2 };
            var binaryInType = new[] { 1, 2 };
            // This shares one array instance with counterType, so "BC" and "FC" change together.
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
        /// Looks up the type code, then the DataType. An absent key at either level throws
        /// KeyNotFoundException, and a null varType throws ArgumentNullException. For example,
        /// Create("AO", DataType.IOPointD) returns {1, 2}, the same array object on every call.
        /// </summary>
        public int[] Create(string varType, DataType refDefType)
        {
            return AvailableStaticVariationsByType[varType][refDefType];
        }

       
    }
}
