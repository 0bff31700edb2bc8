/*
 * Two enums: ListParType starts at 1, running from LabelImageText=1 to LabelDirectText=6, while
 * ParAlgorithm runs from None=0 to DivideBy1000=9.
 */
namespace RtuAdmin.App
{
    public enum ListParType
    {
        LabelImageText = 1,
        ButtonImageText,
        LabelText,
        ButtonText,
        ButtonDropdown,
        LabelDirectText
    };

    public enum ParAlgorithm
    {
        None = 0,
        CalcPercentage,
        CalcPSVS,
        CalcPSIBut,
        CalcPSISup,
        CalcPSTemp,
        CalcInRange,
        CalcMxPercentage,
        DivideBy100,
        DivideBy1000
    }
}
