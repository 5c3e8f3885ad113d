/*
 * Shows one plugin's details in a popup: the constructor finds the plugin by name in the app's
 * plugin list, appends its fields to labels from the page markup, and makes the link and forum
 * labels open when tapped.
 */
using ContactsFix.Helpers;
using ContactsFix.Resources;
using Plugin.Multilingual;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPlugins : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AboutPlugins() : this("")
        {
        }

        public AboutPlugins(string pluginName) 
        {
            InitializeComponent();
            Title = AppResources.About;

            // An empty name leaves the markup labels as they are and attaches no taps.
            if (pluginName.Length > 0)
            {
                // The match ignores case, so "Contacts" and "contacts" find the same plugin.
                var plugin = App.MainAppFunctions.AppPlugins.Find((x) => x.PluginName.ToLower().Equals(pluginName.ToLower()));
                PluginName.Text += plugin.PluginName;
                PluginVersion.Text +=  plugin.PluginVersion;
                PluginLink.Text +=  plugin.PluginUrl;
                PluginMore.Text = Constants.ForumPluginPrefix + plugin.PluginName + Constants.ForumPluginsPostFix;

                TapGestureRecognizer linkTap = new TapGestureRecognizer();
                // On Android the tapped label's lowercased text goes to the app's plugin opener;
                // elsewhere the label text is opened as a URI.
                linkTap.Tapped += Device.RuntimePlatform == Device.Android ? new EventHandler((s, ea) => App.MainAppFunctions.OpenAndBroadcastPluginMessages((s as Label).Text.ToLower(), true)) : new EventHandler((s, e) => Launcher.OpenAsync(new Uri((s as Label).Text)));
                PluginLink.GestureRecognizers.Add(linkTap);

                TapGestureRecognizer moreTap = new TapGestureRecognizer();
                moreTap.Tapped += (s, e) => Launcher.OpenAsync(new Uri((s as Label).Text));
                PluginMore.GestureRecognizers.Add(moreTap);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
