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
        DO_PULSE
    }
}
