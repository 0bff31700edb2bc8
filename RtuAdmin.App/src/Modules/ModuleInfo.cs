/*
 * Holds a module's component id, type, name and slot number, and shows it as name and slot.
 */
#region U2003 - using

using RtuAdmin.App.Framework;

#endregion

namespace RtuAdmin.App.Modules
{
    public class ModuleInfo
    {
        public int ComponentID;
        public RTUModuleType ComponentType;
        public string ModuleName;
        public int SlotNumber;

        public ModuleInfo(int compID, RTUModuleType compType, string modName, int slotNo)
        {
            ComponentID = compID;
            ComponentType = compType;
            ModuleName = modName;
            SlotNumber = slotNo;
        }

        public override string ToString()
        {
            // SlotNumber is stored zero-based and displayed one-based; slot 0 shows as "<name>
            // Slot 1".
            return ModuleName + " Slot " + (SlotNumber + 1);
        }
    }
}
