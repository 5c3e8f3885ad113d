/*
 * Shows whether contact permission is granted and moves on to ContactsPage once it is.
 * UpdatePermissions runs each time the page appears; it sets a check or cross mark and the button
 * text, and replaces the main page after a short delay when permission is present. The button
 * either navigates or asks for the permission.
 */
using System;
using System.Threading.Tasks;
using ContactsFix.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissionsPage : ContentPage
    {
        bool HasAllPermissions;
        public PermissionsPage()
        {
            InitializeComponent();
            // Stores this instance on App so other code can reach the page, for example to call
            // UpdatePermissions again.
            App.PermissionsPage = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            UpdatePermissions();
        }

        /// <summary>
        /// async void, so callers cannot await it; the page swap happens after they return.
        /// </summary>
        public async void UpdatePermissions()
        {
            // Starts true and is cleared by each missing permission; only the contact permission
            // is checked here.
            HasAllPermissions = true;

            if (App.MainAppFunctions.HasContactPermission())
            {
                ContactLabel.Text = "✅";
            }
            else
            {
                ContactLabel.Text = "❌";
                HasAllPermissions = false;
            }

            if(HasAllPermissions == true)
            {
                NextButton.Text = TranslateExtension.ProvideValue("_Permission21");
                await Task.Delay(200);
                Application.Current.MainPage = new ContactsPage();
            }
            else
            {
                NextButton.Text = TranslateExtension.ProvideValue("_Permission91");
            }
        }
        private void NextButton_Clicked(object sender, EventArgs e)
        {
            // Asks MainAppFunctions directly instead of reading the HasAllPermissions field.
            if (App.MainAppFunctions.HasAllPermissions())
            {
                Application.Current.MainPage = new ContactsPage();
            }
            else
            {
                App.MainAppFunctions.RequestContactPermission();
            }
        }            
    }
}
