using RtuAdmin.App.Framework;

namespace RtuAdmin.App.Views
{
    /// <summary>
    /// One entry of a module-type combo box: the module type, its long name (shown in the list)
    /// and its description.
    /// </summary>
    public class ModData
    {
        public ModData(RTUModuleType type, string name, string desc)
        {
            Type = type;
            Name = name;
            Desc = desc;
        }

        public RTUModuleType Type { get; private set; }

        public string Name { get; private set; }

        public string Desc { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
