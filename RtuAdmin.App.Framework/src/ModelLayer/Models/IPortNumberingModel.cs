/*
 * Numbering shared by IPortData and IPortModel: type, number and card slot.
 */
namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IPortNumberingModel
    {
        RTUPortType PortType { get; set; }
        int PortNumber { get; set; }
        int CardSlotNumber { get; set; }
    }
}
