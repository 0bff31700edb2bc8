/*
 * Numeric codes for a symbol's data direction; Input, Output and Both are aliases for values 1 to
 * 3.
 */
namespace RtuAdmin.App.IsaGrafCs
{
    public enum DataDirection
    {
        INPUTDIRECTION = 1,
        OUTPUTDIRECTION = 2,
        INTERNALDIRECTION = 3,
        Unspecified = 0,
        Input = INPUTDIRECTION,
        Output = OUTPUTDIRECTION,
        Both = INTERNALDIRECTION,
    }
}
