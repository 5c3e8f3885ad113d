/*
 * Settings menu page: flipping any switch sends all four switch states to
 * App.ChangeContactsSettings at once, the rate button opens an external store link, and the about
 * button shows an InfoAbout popup.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ContactsFix
{
    public partial class ContactsPageMenu : ContentPage
    {
        public ContactsPageMenu()
        {
            InitializeComponent();
        }

        private void Switch_OnChanged(object sender, ToggledEventArgs e)
        {
            // Every switch handler passes all four current states, so the sender is never
            // consulted.
            App.ChangeContactsSettings(SwitchHideNoPhone.On, SwitchHideNoErrors.On, SwitchShowErrorDouble.On, SwitchShowErrorFormat.On);
        }

        private void ButtonRate_Clicked(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=ch.obvenix.contactsfix"));
        }

        private async void ButtonAbout_Clicked(object sender, EventArgs e)
        {
            // PushPopupAsync comes from the Rg.Plugins.Popup extensions imported above.
            await Navigation.PushPopupAsync(new InfoAbout(), true);
        }
    }
}
