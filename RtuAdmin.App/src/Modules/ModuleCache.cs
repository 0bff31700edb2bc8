/*
 * Caches Module objects under a text key built from slot, card and RTU id. The first module added
 * for a key stays, later adds for the same key are ignored, GetModule returns null when nothing is
 * stored, and Clear empties the cache.
 */
using System.Collections.Generic;

namespace RtuAdmin.App.Modules
{
    public class ModuleCache
    {
        private readonly Dictionary<string, Module> _modulesLookup = new Dictionary<string, Module>();

        public void AddModule(int slot, int card, int rtuId, Module module)
        {
            // The colons keep different triples apart: slot 1, card 23, RTU 4 gives "1:23:4",
            // while slot 12, card 3, RTU 4 gives "12:3:4".
            var key = string.Concat(slot, ":", card, ":", rtuId);

            if (!_modulesLookup.ContainsKey(key))
            {
                _modulesLookup.Add(key, module);
            }
        }

        public Module GetModule(int slot, int card, int rtuId)
        {
            Module item = null;
            var key = string.Concat(slot, ":", card, ":", rtuId);

            if (_modulesLookup.ContainsKey(key))
            {
                item = _modulesLookup[key];
            }

            return item;
        }

        public void Clear()
        {
            _modulesLookup.Clear();
        }
    }
}
