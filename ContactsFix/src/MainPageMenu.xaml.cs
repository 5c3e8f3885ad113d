/*
 * Menu page code-behind that loads its XAML layout and, on an about-button click, shows an
 * InfoAbout popup over the current page.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageMenu : ContentPage
    {
        public MainPageMenu()
        {
            InitializeComponent();
        }

        private void Switch_OnChanged(object sender, ToggledEventArgs e)
        {
        }

        private async void ButtonAbout_Clicked(object sender, EventArgs e)
        {
            InfoAbout aboutPopup = new InfoAbout();
            // The popup extension from Rg.Plugins.Popup shows it above the page; true animates it
            // in.
            await Navigation.PushPopupAsync(aboutPopup, true);
        }
    }
}
