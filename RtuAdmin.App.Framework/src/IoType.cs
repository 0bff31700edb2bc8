/*
 * Defines input and output kinds as integer values, where several names share one value and so
 * compare equal.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    /// <summary>
    /// Undefined is -1 so that 0 stays AnalogueInput. Members after DI_COUNT continue from 4, with
    /// DO_PULSE at 8.
    /// </summary>
    public enum IoType
    {
        Undefined = -1,
        AnalogueInput = 0,
        AnalogueOutput = 1,
        DigitalInput = 2,
        DigitalOutput = 3,
        DI_COUNT = 4,
        DI_QUAD,
        DI_FREQ,
        DO_FREQ,
        DO_PULSE,
        /// <summary>
        /// Every alias here equals a member above, so a switch cannot use an alias and its target
        /// as separate cases.
        /// </summary>
        AI = AnalogueInput,
        Ai = AnalogueInput,
        AnalogInputModule = AnalogueInput,
        AO = AnalogueOutput,
        Ao = AnalogueOutput,
        AnalogOutputModule = AnalogueOutput,
        DI = DigitalInput,
        BI = DigitalInput,
        DigitalInputModule = DigitalInput,
        DO = DigitalOutput,
        BO = DigitalOutput,
        DigitalOutputModule = DigitalOutput,
        /// <summary>
        /// Values resume at 9, one past DO_PULSE, so none clashes with an earlier member.
        /// </summary>
        Analogue = 9,
        Binary = 10,
        In = 11,
        Out = 12,
        Plc = 13,
        H_DiVars = 14,
        H_Counter = 15,
        H_DIFreq = 16,
        S_DoVars = 17,
        S_Output = 18
    }
}
