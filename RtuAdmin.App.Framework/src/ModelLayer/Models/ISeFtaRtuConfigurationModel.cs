/*
 * Describes one editable link between an IRtuModel and a SeFta name. It has a flag for connecting
 * via it and a read-only dirty flag.
 */
using System.ComponentModel;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface ISeFtaRtuConfigurationModel : INotifyPropertyChanged, IEditableObject, IChangeListener<object>
    {
        string FTARtuName { get; set; }
        bool ConnectViaFta { get; set; }

        IRtuModel Rtu { get; }
        bool IsDirty { get; }
    }
}
