/*
 * Popup page that shows one contact's details and offers editing. Assigning ContactInfo binds the
 * page to itself, hides the email and address sections when they have nothing to show, then swaps
 * the loading view for the content. The edit button passes the contact's id and lookup to
 * EditContact and closes every popup.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ContactsFix.Helpers;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using XamarinBackgroundKit.MarkupExtensions;

namespace ContactsFix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactInfoPage : PopupPage
    {
        private ContactDetail _contactInfo;

        public ContactDetail ContactInfo
        {
            get => _contactInfo;
            set
            {
                _contactInfo = value;
                // The page is its own binding context, so the XAML binds through the ContactInfo
                // property.
                BindingContext = this;
                ContactLoading.IsVisible = false;
                // Emails must not be null here.
                if (_contactInfo.Emails.Count == 0)
                {
                    GridEmails.IsVisible = false;
                }
                // An address under five characters counts as absent, so "12 A" (four characters)
                // hides the grid.
                if (_contactInfo.Address == null || _contactInfo.Address.Address == null || _contactInfo.Address.Address.Length < 5)
                {
                    GridAddress.IsVisible = false;
                }
                ContactContent.IsVisible = true;
            }
        }

        public ContactInfoPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the back press unhandled, so default back handling still
            // runs.
            return false;
        }

        private void ButtonEdit_Clicked(object sender, EventArgs e)
        {
            App.MainAppFunctions.EditContact(ContactInfo.BaseContact.Id, ContactInfo.Lookup);
            Navigation.PopAllPopupAsync();
            
        }

        async private void MaterialCard_Clicked(object sender, EventArgs e)
        {
            InfoErrors errorsPopup = new InfoErrors();
            await Navigation.PushPopupAsync(errorsPopup);
        }
    }
}
