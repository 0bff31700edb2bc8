/*
 * Pairs a port type with a display name and description. ToString returns only the name, so
 * controls that display items through ToString show just the name.
 */
#region U2003 - using

using RtuAdmin.App.Framework.ModelLayer;

#endregion

namespace RtuAdmin.App.Ports
{
    public class PortInfo
    {
        public string Desc;
        public string Name;
        public RTUPortType Type;

        public PortInfo(RTUPortType type, string name, string desc)
        {
            Type = type;
            Name = name;
            Desc = desc;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
