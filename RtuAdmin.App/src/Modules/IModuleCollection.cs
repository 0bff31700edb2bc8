using System.Collections.Generic;
using System.Windows.Forms;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.Security.RBAC;

namespace RtuAdmin.App.Modules
{
    /// <summary>
    /// The modules of a project: adding, finding, deleting and describing them.
    /// </summary>
    public interface IModuleCollection
    {
        void AddDevice(int rtuId, IAccessControl accessController);
        Module AddImportedModule(RTUModuleType modType, int componentNumber, int slotNumber, int rtuid);
        Module[] AddPreInstalledModules(RtuTypes RTUType, int RTUID);
        void CopyParamsToProcessorId(int oldProcessorId, int newProcessorId);
        void DeleteModule();
        Module FindModule(int rtuId, int slotNum, int componentNum);
        Module FindModule(int rtuId, int slotNum, RTUModuleType moduleType);
        LinkedList<Module> FindModules(int rtuId, int slotNum);
        IPortModel FindPortData(string portPos, IPortModel[] ports);
        Module GetModule(int componentId);
        Module GetModule(int componentId, int rtuId);
        List<int> GetRouteProtocolList(string protocols);
        void IncEditCount();
        bool IsDeleteable(Module module, IAccessControl accessController);
        ContextMenuStrip MakeModuleContextMenuStrip(IAccessControl accessController);
        string MakeModulesConfigText(Rtu rtu, int processorId);
    }
}
