/*
 * A port model extending IModel and IPortNumberingModel, with a category, Ethernet and serial
 * flags, links to RTU and module models, selected protocols as a binding list, and three
 * UpdateFrom overloads that take legacy port data.
 */
using System;
using RtuAdmin.App.Framework.Annotations;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    /// <summary>
    /// Also IDisposable, so whoever holds an instance must dispose it.
    /// </summary>
    public interface IPortModel : IModel, IPortNumberingModel, IDisposable
    {
        PortCategory Category { get; }

        bool IsEthernet { get; }

        bool IsSerial { get; }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        string PortName { get; set; }

        IRtuModel Rtu { get; set; }

        IComponentModel Module { get; set; }

        SynchronisableBindingList<IPortProtocolModel> SelectedProtocols { get; }

        string ConfigName { get; }

        string ExtendedName { get; }

        int ProcessorId { get; set; }

        string LocationOnModule { get; set; }

        int MajorLocationOnModule { get; }

        void SelectProtocol(RtuProtocolType protocol, int processorId);

        void SetParam(string paramName, object value);

        void UpdateFrom(IPort legacyPort);

        void UpdateFrom(PortConfig legacyPortConfig);

        void UpdateFrom(IRtuModel rtu, IComponentModel module, IPortData legacyPortData);
    }
}
