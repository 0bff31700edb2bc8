/*
 * Maps a type code and an integer reference type to readable descriptions of static variation
 * numbers. Unlike the other tables, this one is built per instance in the constructor rather than
 * once statically. Its middle keys are the IoPoint_D, IoPoint_R and IoPoint_B integers read from
 * the supplied IIsaGrafDataSet, not DataType values. The description keys line up with
 * Dnp3AvailableStaticVariationsFactory: for example, "AO" holds {1, 2} and {3} both there and
 * here.
 */
using System;
using System.Collections.Generic;
using RtuAdmin.App.IsaGrafCs;

namespace RtuAdmin.Dictionary.DNP3
{
    public class Dnp3StaticVariationsTextFactory
    {
        /// <summary>
        /// The outer key is the type code and the middle key is one of the data set's IoPoint
        /// integers. The inner dictionary maps variation number to text.
        /// </summary>
        private readonly Dictionary<string, IDictionary<int, IDictionary<int, string>>> _staticVariationsByType;

        /// <summary>
        /// The isaDataSet values are read only here and stored as integer keys, so later changes to
        /// them do not reach the table. If IoPoint_D and IoPoint_R were equal, the "AI" and "AO"
        /// initializers would add a duplicate key and the constructor would throw
        /// ArgumentException.
        /// </summary>
        public Dnp3StaticVariationsTextFactory(IIsaGrafDataSet isaDataSet)
        {
            var analogOut = new Dictionary<int, string>
                            {
                                {1, "32-bit analog output status (variation 1)"},
                                {2, "16-bit analog output status (variation 2)"}
                            };

            // Real analog outputs get their own dictionary holding only variation 3, separate from
            // the integer variations 1 and 2.
            var analogOutFloatPoint = new Dictionary<int, string>
                                      {
                                          {3, "Short Floating Point Analog Output (Variation 3)"}
                                      };

            var counter = new Dictionary<int, string>
                          {
                              {1, "32-bit binary counter (variation 1)"},
                              {2, "16-bit binary counter (variation 2)"},
                              {5, "32-bit counter without flag (variation 5)"},
                              {6, "16-bit counter without flag (variation 6)"}
                          };

            var binaryIn = new Dictionary<int, string>
                           {
                               {1, "Single bit binary input (variation 1)"},
                               {2, "Binary input with status (variation 2)"}
                           };

            var binaryOut = new Dictionary<int, string>
                            {
                                {1, "Binary output (variation 1)"},
                                {2, "Binary output with status (variation 2)"}
                            };

            var analogIn = new Dictionary<int, string>
                           {
                               {1, "32-bit analog input (variation 1)"},
                               {2, "16-bit analog input (variation 2)"},
                               {3, "32-bit analog input without flag (variation 3)"},
                               {4, "16-bit analog input without flag (variation 4)"},
                               {5, "Short floating point analog input (Variation 5)"},
                               {6, "16-bit counter without flag (variation 6)"},
                           };

            // FC reuses the counter dictionary instance, so the two codes share entries.
            var frozCounter = counter;

            // Integer and real analog inputs both map to the one analogIn dictionary, so "AI"
            // returns the same descriptions for either reference type. "AO" splits them into two
            // dictionaries instead.
            _staticVariationsByType = new Dictionary<string, IDictionary<int, IDictionary<int, string>>>
                           {
                               {
                                   "AI", new Dictionary<int, IDictionary<int, string>>
                                             {
                                                 { isaDataSet.IoPoint_D, analogIn},
                                                 { isaDataSet.IoPoint_R, analogIn}
                                             }
                               },

                               {
                                   "AO", new Dictionary<int, IDictionary<int, string>>
                                             {
                                                 { isaDataSet.IoPoint_D, analogOut},
                                                 { isaDataSet.IoPoint_R, analogOutFloatPoint}
                                             }
                               },
                               {
                                   "BC", new Dictionary<int, IDictionary<int, string>>
                                             {
                                                 { isaDataSet.IoPoint_D, counter}
                                             }
                               },
                               {
                                   "BI", new Dictionary<int, IDictionary<int, string>>
                                             {
                                                 { isaDataSet.IoPoint_B, binaryIn}
                                             }
                               },
                               {   "BO",
                                  new Dictionary<int, IDictionary<int, string>>
                                             {
                                                 { isaDataSet.IoPoint_B, binaryOut}
                                             }
                               },
                               {
                                   "FC", new Dictionary<int, IDictionary<int, string>>
                                             {
                                                 { isaDataSet.IoPoint_D, frozCounter}
                                             }
                               },
                           };
        }

        /// <summary>
        /// Looks up without fallback. Create("AO", isaDataSet.IoPoint_R) returns the single-entry
        /// floating point dictionary, and a reference type that the code lacks throws
        /// KeyNotFoundException. The returned dictionary is the stored instance, not a copy.
        /// </summary>
        public IDictionary<int, string> Create(string varType, int refDefType)
        {
            return _staticVariationsByType[varType][refDefType];
        }
    }
}
