/*
 * One entry of IPortModel.SelectedProtocols, holding a read-only protocol type.
 */
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IPortProtocolModel : IModel
    {
        RtuProtocolType ProtocolType { get; }
    }
}
