using System;
using ContactsFix.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class InfoAbout : Rg.Plugins.Popup.Pages.PopupPage {
        public InfoAbout() {
            InitializeComponent();
            // The version is appended to the label's placeholder text from the layout.
            AppVer.Text += App.MainAppFunctions.AppVersion;

            TapGestureRecognizer sender = new TapGestureRecognizer();
            // The label text is used as the target, so it must stay an absolute URI or the Uri
            // constructor throws.
            EventHandler mf = new EventHandler((s, e) => Launcher.OpenAsync(new Uri((s as Label).Text)));
            sender.Tapped += mf;
            AppLink.GestureRecognizers.Add(sender);
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
