/*
 * Popup that shows the app version and a link: the version is appended to the version label's
 * markup text, and tapping the link label opens its text as a URI.
 */
using System;
using ContactsFix.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoAbout : Rg.Plugins.Popup.Pages.PopupPage {
        public InfoAbout() {
            InitializeComponent();
            AppVer.Text += App.MainAppFunctions.AppVersion;

            TapGestureRecognizer linkTap = new TapGestureRecognizer();
            linkTap.Tapped += (s, e) => Launcher.OpenAsync(new Uri((s as Label).Text));
            AppLink.GestureRecognizers.Add(linkTap);
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
