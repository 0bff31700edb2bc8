/*
 * Extends IModel with one settable IRtuModel reference.
 */
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IBackplaneModel : IModel
    {
        IRtuModel Rtu { get; set; }
    }
}
