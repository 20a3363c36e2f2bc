namespace Umi.Daylight.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("Umi.Daylight.Properties.Resources", typeof(Resources).Assembly);

        internal static System.Drawing.Bitmap simulation_icon => (System.Drawing.Bitmap)ResourceManager.GetObject("simulation_icon", resourceCulture);
    }
}
