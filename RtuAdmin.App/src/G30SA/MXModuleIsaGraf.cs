/*
 * Configures the ISaGRAF IO symbols of an MX module for each processor. Digital inputs can be
 * plain, counter, quadrature-counter or frequency channels, chosen by per-channel mask properties,
 * and digital outputs can be plain, pulse or frequency, chosen by a character property. Install
 * creates five extra IO instances alongside the DI and DO ones and records their reference numbers
 * on the module. SetIOVariableTypes then moves every symbol back onto DI or DO and gives each the
 * instance, variable type, device and wiring its current mode calls for.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.G30SA
    {
    public class MXModuleIsaGraf : ModuleIsaGraf
        {
        /// <summary>
        /// DI mode codes (NORMAL, COUNTER, QUAD, DIFREQ) and DO mode codes (NORMAL, PULSE, DOFREQ)
        /// share one number range, so COUNTER equals PULSE and QUAD equals DOFREQ; a mode value has
        /// meaning only together with whether DIMode or DOMode produced it.
        /// </summary>
        public const int COUNTER = 1;
        public const int DIFREQ = 3;

        public const int DOFREQ = 2;
        public const int NORMAL = 0;
        public const int PULSE = 1;
        public const int QUAD = 2;
        /// <summary>
        /// Kept so that each IsaGrafSymbol created while assigning types gets the same logger.
        /// </summary>
        private readonly ILogger _logger;

        public MXModuleIsaGraf(Module mod, ILogger logger)
            : base(mod, logger)
            {
            _logger = logger;
            }

        /// <summary>
        /// Reads all three masks for the channel index, and later checks override earlier ones, so
        /// when several masks are set DIFREQ wins over COUNTER, which wins over QUAD; a channel set
        /// in both the quad and counter masks returns COUNTER (1). With no mask set it returns
        /// NORMAL.
        /// </summary>
        public int DIMode(int chanNum, int processorId)
            {
            int result = NORMAL;
            var chQuad = Module.GetMaskProperty("H_QuadCntMask", chanNum, processorId);
            var chCounter = Module.GetMaskProperty("H_CounterMask", chanNum, processorId);
            var chDIFreq = Module.GetMaskProperty("H_DIFreqMask", chanNum, processorId);

            if (chQuad)
                {
                result = QUAD;
                }

            if (chCounter)
                {
                result = COUNTER;
                }

            if (chDIFreq)
                {
                result = DIFREQ;
                }

            return result;
            }

        /// <summary>
        /// Maps the channel's S_OutputMode character: 'P' gives PULSE, 'F' gives DOFREQ, and any
        /// other character gives NORMAL.
        /// </summary>
        public int DOMode(int chanNum, int processorId)
            {
            int result = NORMAL;
            var char_S_OutputMode = Module.GetCharProperty("S_OutputMode", chanNum, processorId);
            switch (char_S_OutputMode)
                {
                case 'P':
                    result = PULSE;
                    break;

                case 'F':
                    result = DOFREQ;
                    break;
                }

            return result;
            }

        public override void Install(int processorId)
            {
            // Processor 0 returns before anything is installed, including the base installation.
            if (processorId == 0)
                return;

            base.Install(processorId);

            // Channel counts come from the parent module when there is one, so each instance is
            // sized for all DI or DO channels of the whole module, while reference numbers are
            // still read from and stored on this module.
            var module = Module.ParentModule ?? Module;

            // Each extra instance is installed with the previously stored reference number, and
            // the returned number is written back so later GetRefInstance calls, including those
            // in SetIOVariableTypes, find it; the three input instances are sized by the DI count
            // and the two output instances by the DO count.
            int H_DiVarsRefInstance = InstallInstanceOfs(module.GetTotalModuleChannels(IoType.DI), IoType.H_DiVars,
                Module.GetRefInstance(IoType.H_DiVars, processorId), processorId);
            Module.SetRefInstance(H_DiVarsRefInstance, IoType.H_DiVars, processorId);

            int H_CounterRefInstance = InstallInstanceOfs(module.GetTotalModuleChannels(IoType.DI), IoType.H_Counter,
                Module.GetRefInstance(IoType.H_Counter, processorId), processorId);
            Module.SetRefInstance(H_CounterRefInstance, IoType.H_Counter, processorId);

            int H_DIFreqRefInstance = InstallInstanceOfs(module.GetTotalModuleChannels(IoType.DI), IoType.H_DIFreq,
                Module.GetRefInstance(IoType.H_DIFreq, processorId), processorId);
            Module.SetRefInstance(H_DIFreqRefInstance, IoType.H_DIFreq, processorId);

            int S_DoVarsRefInstance = InstallInstanceOfs(module.GetTotalModuleChannels(IoType.DO), IoType.S_DoVars,
                Module.GetRefInstance(IoType.S_DoVars, processorId), processorId);
            Module.SetRefInstance(S_DoVarsRefInstance, IoType.S_DoVars, processorId);

            int S_OutputRefInstance = InstallInstanceOfs(module.GetTotalModuleChannels(IoType.DO), IoType.S_Output,
                Module.GetRefInstance(IoType.S_Output, processorId), processorId);
            Module.SetRefInstance(S_OutputRefInstance, IoType.S_Output, processorId);

            // Types are assigned before the rows are reordered, so the reordering sees each
            // symbol's final instance and no deleted quad rows.
            SetIOVariableTypes(processorId);
            ToolboxIoSymbols.ReorderAllRows(GetIsaDataSet(processorId));
            }

        public void SetIOVariableTypes(int processorId)
            {
            // The reset must come first: the DI and DO passes visit only symbols on the DI and DO
            // instances, so a symbol moved to an extra instance by an earlier run would otherwise
            // be skipped when its mode changes.
            ResetRefInstances(processorId);

            SetDIVariableTypes(processorId);
            SetDOVariableTypes(processorId);
            }

        /// <summary>
        ///     Re-points every symbol that was previously bound to <paramref name="oldRefInstance" /> onto
        ///     <paramref name="newRefInstance" />.
        /// </summary>
        private void ChangeRefInstance(int oldRefInstance, int newRefInstance, int processorId)
            {
            // A null symbol list is treated as nothing to move.
            var isaGrafIoSymbols = new IsaGrafIoSymbols(oldRefInstance, GetIsaDataSet(processorId));
            var isaGrafIoSymbolList = isaGrafIoSymbols.GetIoSymbols();
            if (isaGrafIoSymbolList != null)
                {
                foreach (var isaGrafIoSymbol in isaGrafIoSymbolList)
                    {
                    isaGrafIoSymbol.RefInstance = newRefInstance;
                    }
                }
            }

        /// <summary>
        ///     Variable type for a digital input in the given mode.
        /// </summary>
        private int GetDiRefDef(int mode, int processorId)
            {
            // Plain inputs get IoPoint_B and every counting or frequency mode gets IoPoint_D; any
            // other mode value leaves the result at 0.
            int refDef = 0;
            switch (mode)
                {
                case NORMAL:
                    refDef = GetIsaDataSet(processorId).IoPoint_B;
                    break;

                case COUNTER:
                case QUAD:
                case DIFREQ:
                     refDef = GetIsaDataSet(processorId).IoPoint_D;
                    break;
                }
            return refDef;
            }

        /// <summary>
        ///     Variable type for a digital output in the given mode.
        /// </summary>
        private int GetDoRefDef(int mode, int processorId)
            {
            // Plain outputs get IoPoint_B, pulse and frequency outputs get IoPoint_D, and any
            // other mode value leaves the result at 0.
            int refDef = 0;
            switch (mode)
                {
                case NORMAL:
                    refDef = GetIsaDataSet(processorId).IoPoint_B;
                    break;

                case PULSE:
                case DOFREQ:
                    refDef = GetIsaDataSet(processorId).IoPoint_D;
                    break;
                }
            return refDef;
            }

        /// <summary>
        ///     Moves every symbol of the three input instances onto the DI instance, and every symbol of the two output
        ///     instances onto the DO instance.
        /// </summary>
        private void ResetRefInstances(int processorId)
            {
            // After this pass every symbol on the five extra instances is back on DI or DO and
            // ready to be sorted again by mode.
            var diRefInstance = Module.GetRefInstance(IoType.DI, processorId);
            var doRefInstance = Module.GetRefInstance(IoType.DO, processorId);

            ChangeRefInstance(Module.GetRefInstance(IoType.H_DiVars, processorId), diRefInstance, processorId);
            ChangeRefInstance(Module.GetRefInstance(IoType.H_Counter, processorId), diRefInstance, processorId);
            ChangeRefInstance(Module.GetRefInstance(IoType.H_DIFreq, processorId), diRefInstance, processorId);
            ChangeRefInstance(Module.GetRefInstance(IoType.S_DoVars, processorId), doRefInstance, processorId);
            ChangeRefInstance(Module.GetRefInstance(IoType.S_Output, processorId), doRefInstance, processorId);
            }

        /// <summary>
        ///     Assigns each DI a variable type, instance, device and wiring based on its mode mask.
        ///     For a quad counter only the first channel of the pair is kept.
        /// </summary>
        private void SetDIVariableTypes(int processorId)
            {
            var isaGrafIoSymbols = new IsaGrafIoSymbols(Module.GetRefInstance(IoType.DI, processorId), GetIsaDataSet(processorId));
            var isaGrafIoSymbolList = isaGrafIoSymbols.GetIoSymbols();
            if (isaGrafIoSymbolList != null)
                {
                foreach (var isaGrafIoSymbol in isaGrafIoSymbolList)
                    {
                    // PhysicalOrder is taken as one-based here, since the channel index passed to
                    // DIMode is PhysicalOrder minus 1.
                    int mode = DIMode(isaGrafIoSymbol.PhysicalOrder - 1, processorId);

                    // The integer-division test holds only for an even PhysicalOrder: for a quad
                    // pair at orders 3 and 4, (4/2)*2 is 4, so row 4 is deleted, while (3/2)*2 is
                    // 2, so row 3 stays.
                    if (mode == QUAD && ((isaGrafIoSymbol.PhysicalOrder / 2) * 2) == isaGrafIoSymbol.PhysicalOrder)
                        {
                        isaGrafIoSymbol.Delete(); // remove the quad's second row
                        continue;
                        }

                    var isaGrafSymbol = new IsaGrafSymbol(GetIsaDataSet(processorId), isaGrafIoSymbol.RefSymbols, _logger)
                        {
                        RefDefType = GetDiRefDef(mode, processorId) // define variable type
                        };
                    var ioType = IoType.DI;
                    // Plain inputs stay on DI; COUNTER goes to H_DiVars, QUAD to H_Counter and
                    // DIFREQ to H_DIFreq, the instances Install creates.
                    switch (mode)
                        {
                        case NORMAL: ioType = IoType.DI; break;
                        case COUNTER: ioType = IoType.H_DiVars; break;
                        case QUAD: ioType = IoType.H_Counter; break;
                        case DIFREQ: ioType = IoType.H_DIFreq; break;
                        }

                    isaGrafIoSymbol.RefInstance = Module.GetRefInstance(ioType, processorId); // apply so all changes commit to Data set
                    // The wiring name is built after RefInstance has changed, so it comes from the
                    // new instance and its device; a null name is stored as an empty string.
                    var deviceInfo = GetIsaDeviceInfo(ioType, processorId);
                    isaGrafIoSymbol.RefDevice = deviceInfo.RefDevice;
                    var wiring = IsaGrafIoSymbols.MakeWiringName(deviceInfo, isaGrafIoSymbol.PhysicalOrder + 1, GetIsaDataSet(processorId), isaGrafIoSymbol.RefInstance);
                    if (wiring == null) wiring = "";
                    isaGrafSymbol.Wiring = wiring;
                    }
                }
            }

        /// <summary>
        ///     Assigns each DO a variable type, instance, device and wiring based on its output mode.
        /// </summary>
        private void SetDOVariableTypes(int processorId)
            {
            var isaGrafIoSymbols = new IsaGrafIoSymbols(Module.GetRefInstance(IoType.DO, processorId), GetIsaDataSet(processorId));
            var isaGrafIoSymbolList = isaGrafIoSymbols.GetIoSymbols();
            if (isaGrafIoSymbolList != null)
                {
                foreach (var isaGrafIoSymbol in isaGrafIoSymbolList)
                    {
                    var isaGrafSymbol = new IsaGrafSymbol(GetIsaDataSet(processorId), isaGrafIoSymbol.RefSymbols, _logger);
                    int mode = DOMode(isaGrafIoSymbol.PhysicalOrder - 1, processorId);
                    isaGrafSymbol.RefDefType = GetDoRefDef(mode, processorId); // define variable type

                    // Same steps as for inputs but no rows are deleted: DOFREQ goes to S_DoVars,
                    // PULSE to S_Output, and plain outputs stay on DO.
                    var ioType = IoType.DO;
                    switch (mode)
                        {
                        case NORMAL: ioType = IoType.DO; break;
                        case DOFREQ: ioType = IoType.S_DoVars; break;
                        case PULSE: ioType = IoType.S_Output; break;
                        }

                    isaGrafIoSymbol.RefInstance =
                        Module.GetRefInstance(ioType, processorId); // apply so all changes commit to Data set
                    var deviceInfo = GetIsaDeviceInfo(ioType, processorId);
                    isaGrafIoSymbol.RefDevice = deviceInfo.RefDevice;
                    var wiring = IsaGrafIoSymbols.MakeWiringName(deviceInfo, isaGrafIoSymbol.PhysicalOrder + 1, GetIsaDataSet(processorId), isaGrafIoSymbol.RefInstance);
                    if (wiring == null) wiring = "";
                    isaGrafSymbol.Wiring = wiring;
                    }
                }
            }
        }
    }
