using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace OutlookStyleControls
{
    /// <summary>
    /// The icons and bitmaps of the OutlookGrid, from Properties/Resources.resx (manifest name
    /// OutlookStyleControls.Resources.resources).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("OutlookStyleControls.Resources", typeof (Resources).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture { get; set; }

        internal static Icon cp30 { get { return (Icon) ResourceManager.GetObject("cp30", Culture); } }
        internal static Icon cp30_1 { get { return (Icon) ResourceManager.GetObject("cp30_1", Culture); } }
        internal static Icon cp30_2 { get { return (Icon) ResourceManager.GetObject("cp30_2", Culture); } }
        internal static Icon cp30_m { get { return (Icon) ResourceManager.GetObject("cp30_m", Culture); } }
        internal static Icon dictionaryIcon { get { return (Icon) ResourceManager.GetObject("dictionaryIcon", Culture); } }
        internal static Icon Eventlog { get { return (Icon) ResourceManager.GetObject("Eventlog", Culture); } }
        internal static Icon g30 { get { return (Icon) ResourceManager.GetObject("g30", Culture); } }
        internal static Icon InputModule { get { return (Icon) ResourceManager.GetObject("InputModule", Culture); } }
        internal static Icon MultiIO { get { return (Icon) ResourceManager.GetObject("MultiIO", Culture); } }
        internal static Icon Kingfisher { get { return (Icon) ResourceManager.GetObject("Kingfisher", Culture); } }
        internal static Icon MC30 { get { return (Icon) ResourceManager.GetObject("MC30", Culture); } }
        internal static Icon OutputModule { get { return (Icon) ResourceManager.GetObject("OutputModule", Culture); } }
        internal static Icon PS11 { get { return (Icon) ResourceManager.GetObject("PS11", Culture); } }
        internal static Icon rack { get { return (Icon) ResourceManager.GetObject("rack", Culture); } }
        internal static Bitmap outlookGrid1_CollapseIcon { get { return (Bitmap) ResourceManager.GetObject("outlookGrid1_CollapseIcon", Culture); } }
        internal static Bitmap outlookGrid1_ExpandIcon { get { return (Bitmap) ResourceManager.GetObject("outlookGrid1_ExpandIcon", Culture); } }
        internal static Bitmap outlook_2003_ascending { get { return (Bitmap) ResourceManager.GetObject("outlook_2003_ascending", Culture); } }
        internal static Bitmap outlook_2003_descending { get { return (Bitmap) ResourceManager.GetObject("outlook_2003_descending", Culture); } }
    }
}
