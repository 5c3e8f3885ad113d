namespace ContactsFix.Helpers
{
    public static class Constants
    {
        // A plugin's forum page, under the app's webpage: prefix + plugin name + postfix.
        public const string ForumPluginPrefix = "https://projects.example/contactsfix/forum/";
        public const string ForumPluginsPostFix = "/";
    }
}
