/*
 * An RTU model extending IModel with a name, description, Guid id, redundancy and type. Its ports
 * come as an array, and its pass-throughs and selected protocols as binding lists; it also has
 * processor-id lookups and a legacy UpdateFrom.
 */
using System;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IRtuModel : IModel
    {
        IPortModel[] Ports { get; }

        SynchronisableBindingList<IPortPassThruModel> PortPassThrus { get; }

        string Name { get; set; }

        RedundancyLevel RedundLevel { get; }

        bool Mirrored { get; set; }

        SynchronisableBindingList<IProtocolModel> SelectedProtocols { get; }

        RtuTypes RtuType { get; }

        string Description { get; set; }

        Guid Id { get; set; }

        int GetProcessorId();

        int GetProcessorId(RedundancyLevel redundancyLevel);

        void UpdateFrom(IRtu legacyRtu);

        void OnParameterSet(string paramName, object value);
    }
}
