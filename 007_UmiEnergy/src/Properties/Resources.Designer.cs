namespace Umi.Energy.Properties {
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("Umi.Energy.Properties.Resources", typeof(Resources).Assembly);

        internal static System.Drawing.Bitmap simulate_energy => (System.Drawing.Bitmap)ResourceManager.GetObject("simulate_energy");
    }
}
