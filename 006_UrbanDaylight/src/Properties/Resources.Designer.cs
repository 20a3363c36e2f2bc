using System.Drawing;
using System.Resources;

namespace UrbanDaylight.Properties
{
    /// <summary>The component icons, looked up in UrbanDaylight.Properties.Resources.</summary>
    internal class Resources
    {
        static ResourceManager resourceMan;
        internal static ResourceManager ResourceManager => resourceMan ??= new ResourceManager("UrbanDaylight.Properties.Resources", typeof(Resources).Assembly);
        public static Bitmap builderlogo => (Bitmap)ResourceManager.GetObject("builderlogo");
        public static Bitmap cosfac => (Bitmap)ResourceManager.GetObject("cosfac");
        public static Bitmap displayBOX => (Bitmap)ResourceManager.GetObject("displayBOX");
        public static Bitmap envrad => (Bitmap)ResourceManager.GetObject("envrad");
        public static Bitmap facadevis => (Bitmap)ResourceManager.GetObject("facadevis");
        public static Bitmap facadevisgrad3 => (Bitmap)ResourceManager.GetObject("facadevisgrad3");
        public static Bitmap hcnt => (Bitmap)ResourceManager.GetObject("hcnt");
        public static Bitmap hula => (Bitmap)ResourceManager.GetObject("hula");
        public static Bitmap risingsun => (Bitmap)ResourceManager.GetObject("risingsun");
        public static Bitmap unbox => (Bitmap)ResourceManager.GetObject("unbox");
        public static Bitmap vfac => (Bitmap)ResourceManager.GetObject("vfac");
        public static Bitmap visfacade => (Bitmap)ResourceManager.GetObject("visfacade");
        public static Bitmap visfacadecolor => (Bitmap)ResourceManager.GetObject("visfacadecolor");
    }
}
