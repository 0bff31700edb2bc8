/*
 * Lookups keyed by RTUModuleType return a component's names, description, DataRow, port types and
 * Ethernet protocol types. GetDisplayableRows alone is keyed by RtuTypes and returns a LinkedList.
 */
using System.Collections.Generic;
using System.Data;

namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IComponentClass
    {
        string GetCompDesc(RTUModuleType compType);

        List<RTUPortType> GetCompPortTypesList(RTUModuleType compType);

        DataRow GetCompRow(RTUModuleType compType);

        List<RtuProtocolType> GetComponentEthProtocolTypesList(RTUModuleType compType);

        LinkedList<DataRow> GetDisplayableRows(RtuTypes rtuType);

        string GetLongName(RTUModuleType compType);

        string GetName(RTUModuleType compType);
    }
}
