/*
 * Routes the user when the begin button is tapped: to the contacts page if permissions were
 * granted, otherwise to the permissions page inside navigation. Repeated taps on a content view
 * switch the app to English and rebuild the main page.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Globalization;
using ContactsFix.Resources;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageDetail : ContentPage
    {
        bool HasAllPersmissions;

        public MainPageDetail()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rechecked on every appearance, so the begin button acts on the latest permission
            // state.
            HasAllPersmissions = App.MainAppFunctions.HasAllPermissions();
        }

        private void ButtonBegin_Clicked(object sender, EventArgs e)
        {
            if (HasAllPersmissions)
            {
                Application.Current.MainPage = new ContactsPage();
            }
            else
            {
                Application.Current.MainPage = new NavigationPage(new PermissionsPage());
            }
        }

        int clicks = 0;

        private void MaterialContentView_Clicked(object sender, EventArgs e)
        {
            // Post-increment compares the old count, so the seventh tap (6 > 5) and every later
            // tap trigger the switch.
            if (clicks++ > 5)
            {
                // Switch to English
                AppResources.Culture = new CultureInfo("en");
                CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo("en");

                Application.Current.MainPage = new NavigationPage(new MainPage()); 
            }
        }



    }
}
