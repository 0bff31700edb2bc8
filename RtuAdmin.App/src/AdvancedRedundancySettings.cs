/*
 * Holds four redundancy options and copies them to and from integer parameters on every CP30
 * module of an RTU. Load visits the modules in turn and overwrites a field whenever a module holds
 * a value of zero or more, so with differing modules the last one read wins. A parameter read as
 * -1 leaves the current value, and with no modules the defaults stay. Store writes the same four
 * values to all modules, with booleans saved as 1 or 0.
 */
using System.Collections.Generic;
using RtuAdmin.App.Components;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Modules;


namespace RtuAdmin.App
{
    public class AdvancedRedundancySettings
    {
        /// <summary>
        /// Defaults of 1 cycle and both protocols included stay in force until Load finds a stored
        /// value.
        /// </summary>
        public int EventCycles = 1;
        public bool IgnoreDnp = false;
        public bool IgnoreModbus = false;
        public int SymbolCycles = 1;

        public void Load(Rtu rtu)
        {
            var cp30s = GetCP30s(rtu);
            var cycles = EventCycles;
            var symbolCycles = SymbolCycles;
            var ignoreModbus = IgnoreModbus ? 1 : 0;
            var ignoreDnp = IgnoreDnp ? 1 : 0;

            foreach (var cp30 in cp30s)
            {
                // -1 is the default passed to GetIntParam and marks the parameter as absent; any
                // non-negative value, including 0, is accepted.
                cycles = cp30.GetIntParam("synchroniseEvents", -1);
                if (cycles >= 0)
                {
                    EventCycles = cycles;
                }

                symbolCycles = cp30.GetIntParam("synchroniseSymbols", -1);
                if (symbolCycles >= 0)
                {
                    SymbolCycles = symbolCycles;
                }

                ignoreModbus = cp30.GetIntParam("ignoreModbusSymbols", -1);
                if (ignoreModbus >= 0)
                {
                    // Only a stored 1 means true; 0, 2 or any other non-negative value gives
                    // false.
                    IgnoreModbus = (ignoreModbus == 1);                        
                }

                ignoreDnp = cp30.GetIntParam("ignoreDNP3Symbols", -1);
                if (ignoreDnp >= 0)
                {
                    IgnoreDnp = (ignoreDnp == 1);
                }
            }
        }

        /// <summary>
        /// An RTU with no CP30 modules receives nothing and no error is raised.
        /// </summary>
        public void Store(Rtu rtu)
        {
            var cp30s = GetCP30s(rtu);

            foreach (var cp30 in cp30s)
            {
                cp30.SetIntParam("synchroniseSymbols", SymbolCycles);
                cp30.SetIntParam("synchroniseEvents", EventCycles);
                cp30.SetIntParam("ignoreModbusSymbols", IgnoreModbus ? 1 : 0);
                cp30.SetIntParam("ignoreDNP3Symbols", IgnoreDnp ? 1 : 0);
            }
        }


        /// <summary>
        /// The exact type check skips modules whose runtime type derives from Cp30Module. Any
        /// exception, such as the project not being a ToolboxProject, is swallowed and the modules
        /// collected so far are returned, possibly none.
        /// </summary>
        private List<Cp30Module> GetCP30s(Rtu rtu)
        {
            var cp30s = new List<Cp30Module>();

            try
            {
                var ids = rtu.GetModuleIdsOfType(RTUModuleType.CP30Module);
                foreach (var id in ids)
                {
                    var module = ((ToolboxProject) rtu.Project).Modules.GetModule(id, rtu.Id);
                    if (module.GetType() == typeof (Cp30Module))
                    {
                        cp30s.Add((Cp30Module) module);
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return cp30s;
        }
    }
}
