/*
 * An entry of IRtuModel.SelectedProtocols with a settable RTU, protocol type and processor id.
 */
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IProtocolModel : IModel
    {
        IRtuModel Rtu { get; set; }

        RtuProtocolType Type { get; set; }

        int ProcessorId { get; set; }
    }
}
