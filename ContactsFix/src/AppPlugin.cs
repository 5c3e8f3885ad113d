namespace ContactsFix
{
    /// <summary>
    /// A plugin that the app is built with, as AboutPlugins shows it.
    /// </summary>
    public class AppPlugin
    {
        public string PluginName { get; set; }
        public string PluginVersion { get; set; }
        public string PluginUrl { get; set; }
    }
}
