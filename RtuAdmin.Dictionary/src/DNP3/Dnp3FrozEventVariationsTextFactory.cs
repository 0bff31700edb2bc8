/*
 * Supplies display text for frozen counter variation numbers, one table for event variations and
 * one for static variations, each keyed by point kind. Each table is built once in a static
 * constructor and shared by every instance. Create hands out the stored dictionary itself, so its
 * contents are shared by every caller.
 */
using System.Collections.Generic;

namespace RtuAdmin.Dictionary.DNP3
{
    /// <summary>
    /// Frozen counter event texts. Every kind except "BC" and "FC" maps to an empty dictionary, so
    /// a lookup there finds no text. "BC" and "FC" share a single dictionary instance.
    /// </summary>
    public class Dnp3FrozEventVariationsTextFactory
    {
        /// <summary>
        /// The only keys are "AI", "AO", "BI", "BO", "BC" and "FC". Any other kind string makes
        /// Create throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, IDictionary<int, string>> EventVariationsByType;

        static Dnp3FrozEventVariationsTextFactory()
        {
            // Each non-counter kind gets its own empty dictionary rather than no key. Create
            // therefore succeeds for these kinds, and only the lookup of a variation number inside
            // the result comes up empty.
            var binaryIn = new Dictionary<int, string>();           
            var analogIn = new Dictionary<int, string>();          
            var analogOut = new Dictionary<int, string>();            
            var binaryOut = new Dictionary<int, string>();                       
            // Keys 1, 2, 5 and 6 are exactly the numbers Dnp3AvailableFrozEventVariationsFactory
            // offers for "BC" and "FC", so each offered event variation has text.
            var frozCounter = new Dictionary<int, string>
                              {
                      {1, "32-bit frozen counter change event without time (variation 1)"},
                      {2, "16-bit frozen counter change event without time (variation 2)"},
                      {5, "32-bit frozen counter change event with time (variation 5)"},
                      {6, "16-bit frozen counter change event with time (variation 6)"}
                                                       };

            EventVariationsByType = new Dictionary<string, IDictionary<int, string>>
                           {
                               {"AI", analogIn},
                               {"AO", analogOut},
                               {"BI", binaryIn},
                               {"BO", binaryOut},
                               {"BC", frozCounter},
                               {"FC", frozCounter},
                           };
        }

        /// <summary>
        /// The returned dictionary is the stored instance, not a copy. For "BC" or "FC", a write
        /// through it changes the text seen under both kinds by every later caller.
        /// </summary>
        public IDictionary<int, string> Create(string varType)
        {
            return EventVariationsByType[varType];
        }
    }

    /// <summary>
    /// Frozen counter static texts. It is keyed like the frozen event text factory, and only "BC"
    /// and "FC" have entries, both pointing at one shared dictionary.
    /// </summary>
    public class Dnp3FrozStaticVariationsTextFactory
    {
        private static readonly Dictionary<string, IDictionary<int, string>> StaticVariationsByType;

        static Dnp3FrozStaticVariationsTextFactory()
        {
            // Each of these empty dictionaries is a separate instance, as in the event text table.
            var binaryIn = new Dictionary<int, string>();
           
            var analogIn = new Dictionary<int, string>();
           
            var analogOut = new Dictionary<int, string>();
            
            var binaryOut = new Dictionary<int, string>();
            
            // Keys 1, 2, 5, 6, 9 and 10 match Dnp3AvailableFrozStaticVariationsFactory's counter
            // list. A number outside it, such as 3, has no entry.
            var frozCounter = new Dictionary<int, string>
                              {
                                  {1, "32-bit frozen counter (variation 1)"},
                                  {2, "16-bit frozen counter (variation 2)"},
                                  {5, "32-bit frozen counter with time of freeze (variation 5)"},
                                  {6, "16-bit frozen counter with time of freeze (variation 6)"},
                                  {9, "32-bit frozen counter without flag (variation 9)"},
                                  {10, "16-bit frozen counter without flag (variation 10)"}
                              };

            StaticVariationsByType = new Dictionary<string, IDictionary<int, string>>
                           {
                               {"AI", analogIn},
                               {"AO", analogOut},
                               {"BI", binaryIn},
                               {"BO", binaryOut},
                               {"BC", frozCounter},
                               {"FC", frozCounter},
                           };
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown kind and otherwise returns the shared
        /// dictionary, as in the event text factory.
        /// </summary>
        public IDictionary<int, string> Create(string varType)
        {
            return StaticVariationsByType[varType];
        }
    }
}
