/*
 * Models a numbered slot that is attached to a backplane and can be refreshed from an IModule
 * object.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface ISlotModel : IModel, IEntity, IChangeListener<object>
    {
        int SlotNumber { get; }
        IBackplaneModel BackPlane { get; set; }

        void UpdateFrom(IModule legacyModule);
    }
}
