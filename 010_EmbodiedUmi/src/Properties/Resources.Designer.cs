namespace EmbodiedUmi.Properties
{
    /// <summary>
    ///   A strongly-typed resource class for the panel's images (blank placeholders).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("EmbodiedUmi.Properties.Resources", typeof(Resources).Assembly);

        internal static System.Drawing.Bitmap LOCKs => (System.Drawing.Bitmap)ResourceManager.GetObject("LOCKs");
        internal static System.Drawing.Bitmap LOCKs1 => (System.Drawing.Bitmap)ResourceManager.GetObject("LOCKs1");
        internal static System.Drawing.Bitmap raylogonotext => (System.Drawing.Bitmap)ResourceManager.GetObject("raylogonotext");
        internal static System.Drawing.Bitmap cloudlogonotext => (System.Drawing.Bitmap)ResourceManager.GetObject("cloudlogonotext");
        internal static System.Drawing.Bitmap help => (System.Drawing.Bitmap)ResourceManager.GetObject("help");
    }
}
