/*
 * Landing page that sends the user to the contacts screen or the permissions screen, and switches
 * the app to English after repeated taps on a content view.
 */
using Plugin.Multilingual;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        bool HasAllPersmissions;

        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rechecked each time the page appears, so returning after granting permissions
            // updates the flag.
            HasAllPersmissions = App.MainAppFunctions.HasAllPermissions();
        }

        private void ButtonBegin_Clicked(object sender, EventArgs e)
        {
            if (HasAllPersmissions)
                Application.Current.MainPage = new ContactsPage();
            else
                Application.Current.MainPage = new NavigationPage(new PermissionsPage());
        }

        int clicks;
        private void MaterialContentView_Clicked(object sender, EventArgs e)
        {
            // The post-increment compares the old count, so the seventh tap (old value 6) is the
            // first to switch.
            if (clicks++ > 5)
            {
                ContactsFix.Resources.AppResources.Culture = new CultureInfo("en");
                CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo("en");
                // A fresh MainPage is built so its text is loaded again under the English culture
                // set above.
                Application.Current.MainPage = new NavigationPage(new MainPage());
            }
        }
    }
}
