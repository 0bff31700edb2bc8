/*
 * Collects symbol texts keyed by protocol and register number, and enumerates them sorted first by
 * protocol and then by register number within each protocol.
 */
using System.Collections.Generic;
using System.IO;
using RtuAdmin.App.Framework.ModelLayer;

namespace RtuAdmin.App.Downloading.Models
{
    public class RtuOrderedSymbolsModel : IEnumerable<string>
    {
        private readonly SortedDictionary<RtuProtocolType, SortedDictionary<int, string>> _symbols =
            new SortedDictionary<RtuProtocolType, SortedDictionary<int, string>>();

        public IEnumerator<string> GetEnumerator()
        {
            return GetList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Creates the per-protocol dictionary on first use. Adding the same register number twice
        /// for one protocol throws InvalidDataException, while the same number under different
        /// protocols is accepted.
        /// </summary>
        public void Add(RtuProtocolType protocolId, int registerNumber, string text)
        {
            if (!_symbols.ContainsKey(protocolId))
            {
                _symbols.Add(protocolId, new SortedDictionary<int, string>());
            }
            var dictionary = _symbols[protocolId];
            if (dictionary.ContainsKey(registerNumber))
            {
                throw new InvalidDataException();
            }
            dictionary[registerNumber] = text;
        }

        /// <summary>
        /// Enumeration walks a fresh array, so an Add during iteration doesn't disturb the
        /// enumerator. For example, entries (B,5), (A,9), (A,2) come out as A2, A9, B5 when A sorts
        /// before B.
        /// </summary>
        private IEnumerable<string> GetList()
        {
            var orderedList = new List<string>();
            foreach (var dictionary in _symbols)
            {
                foreach (var registerSymbolRecord in dictionary.Value)
                {
                    orderedList.Add(registerSymbolRecord.Value);
                }
            }
            return orderedList.ToArray();
        }
    }
}
