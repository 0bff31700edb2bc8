/*
 * Declares an editable, validatable SeFta entry. It holds a name, an IP address, a port and a
 * reply wait time, plus a read-only list of per-RTU configurations, and can say whether a given
 * IRtu connects via it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface ISeFtaModel : IEntity, IChangeListener<object>, IDataErrorInfo, INotifyPropertyChanged, IEditableObject
    {
        string Name { get; set; }
        /// <summary>
        /// DataAnnotations validation fails on a null, empty or whitespace-only value and shows
        /// this message.
        /// </summary>
        [Required(ErrorMessage = "You must enter an IP address.")]
        string IpAddress { get; set; }
        /// <summary>
        /// The collection is read-only, so callers cannot add or remove configurations through this
        /// property.
        /// </summary>
        ReadOnlyObservableCollection<SeFtaRtuConfigurationModel> FtaRtuConfigurations { get; }
        /// <summary>
        /// Both bounds are inclusive, so 1 and 65535 pass, while 0 or 65536 fail with this message.
        /// </summary>
        [Range(1, 65535, ErrorMessage = "The port number may be from 1 to 65535.")]
        int PortNumber { get; set; }
        TimeSpan WaitForReplyTime { get; set; }
        bool ConnectViaFta(IRtu rtu);
    }
}
