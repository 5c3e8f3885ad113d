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
        /// <summary>
        /// An empty plugin name skips the whole lookup, so the labels keep only their layout text.
        /// </summary>
        public AboutPlugins() : this("")
        {
        }

        public AboutPlugins(string PluginKindle) 
        {
            InitializeComponent();
            Title = AppResources.About;

            if (PluginKindle.Length > 0)
            {
                // The plugin name is matched without regard to case.
                var pkObj = App.MainAppFunctions.AppPlugins.Find((x) => x.PluginName.ToLower().Equals(PluginKindle.ToLower()));
                // These lines append to the label text set in the layout, so that text acts as a
                // caption prefix.
                PluginName.Text += pkObj.PluginName;
                PluginVersion.Text +=  pkObj.PluginVersion;
                PluginLink.Text +=  pkObj.PluginUrl;
                PluginMore.Text = Constants.ForumPluginPrefix + pkObj.PluginName + Constants.ForumPluginsPostFix;

                TapGestureRecognizer sender2 = new TapGestureRecognizer();
                // On Android, a tap passes the lowercased link text to the app's plugin messaging
                // instead of opening a browser. On other platforms, the label text is opened as a
                // URI.
                EventHandler mf = Device.RuntimePlatform == Device.Android ? new EventHandler((s, ea) => App.MainAppFunctions.OpenAndBroadcastPluginMessages((s as Label).Text.ToLower(), true)) : new EventHandler((s, e) => Launcher.OpenAsync(new Uri((s as Label).Text)));
                sender2.Tapped += mf; 
                PluginLink.GestureRecognizers.Add(sender2);

                TapGestureRecognizer sender3 = new TapGestureRecognizer();
                // PluginMore's text is built above from the forum prefix and postfix, so it must
                // form an absolute URI here.
                EventHandler mf2 = new EventHandler((s, e) => Launcher.OpenAsync(new Uri((s as Label).Text)));
                sender3.Tapped += mf2;
                PluginMore.GestureRecognizers.Add(sender3);
            };
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
