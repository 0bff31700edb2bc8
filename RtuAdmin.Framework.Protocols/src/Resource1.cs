using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace RtuAdmin.Framework.Protocols
{
    /// <summary>
    /// The icons of the protocol views, from Resource1.resx (manifest name
    /// RtuAdmin.Framework.Protocols.Resource1.resources).
    /// </summary>
    internal class Resource1
    {
        private static ResourceManager resourceMan;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("RtuAdmin.Framework.Protocols.Resource1", typeof(Resource1).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture { get; set; }

        internal static Icon cp30 { get { return (Icon) ResourceManager.GetObject("cp30", Culture); } }
    }
}
