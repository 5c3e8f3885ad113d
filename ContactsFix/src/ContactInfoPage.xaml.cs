using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ContactsFix.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using XamarinBackgroundKit.MarkupExtensions;

namespace ContactsFix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactInfoPage : PopupPage
    {
        private ContactDetail _ci;

        public ContactDetail ContactInfo
        {
            get => _ci;
            set
            {
                _ci = value;
                // The XAML binds through ContactInfo paths, so the page becomes its own binding
                // context once a contact is set.
                BindingContext = this;
                ContactLoading.IsVisible = false;
                // Value must not be null. No e-mails, or an address missing or under 5 characters,
                // hides that section.
                if (_ci.Emails.Count == 0)
                {
                    GridEmails.IsVisible = false;
                }
                if (_ci.Address == null || _ci.Address.Address == null || _ci.Address.Address.Length < 5)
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
            return false;
        }

        private void ButtonEdit_Clicked(object sender, EventArgs e)
        {
            App.MainAppFunctions.EditContact(ContactInfo.BaseContact.Id, ContactInfo.Lookup);
            // Closes every open popup, including any errors page pushed over this one.
            Rg.Plugins.Popup.Extensions.NavigationExtension.PopAllPopupAsync(this.Navigation);
            
        }

        async private void MaterialCard_Clicked(object sender, EventArgs e)
        {
            InfoErrors menu = new InfoErrors();
            await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(this.Navigation, menu);
        }
    }
}
