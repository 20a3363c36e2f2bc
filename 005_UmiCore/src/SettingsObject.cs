namespace Umi.Core
{
    /// <summary>
    /// Settings of one object; its [UmiSetting] properties are stored by name under Id.
    /// </summary>
    public abstract class SettingsObject
    {
        public abstract string Id { get; set; }
    }
}
