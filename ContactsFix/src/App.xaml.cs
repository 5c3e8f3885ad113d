/*
 * Sets up the Xamarin.Forms app, keeping the platform interface handed in by the host and static
 * slots for the permissions and contacts pages, so that static callers can forward permission
 * changes and display settings to whichever page is registered; calls made while no page is
 * registered do nothing.
 */
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        //Interface to call platform functions
        public static IAppInterface MainAppFunctions { get; set; }
        /// <summary>
        /// Null until assigned; PermissionsChanged skips the update while null.
        /// </summary>
        public static PermissionsPage PermissionsPage { get; set; }
        /// <summary>
        /// Null until assigned; ChangeContactsSettings drops the new settings while null.
        /// </summary>
        public static ContactsPageRoot ContactsPage { get; set; }
        public static int ProgressValue { get; set; } = 0;

        public App(IAppInterface AndroidFunctions)
        {
            InitializeComponent();

            // Stored before MainPage is built, so the interface is already set when the first page
            // is created.
            MainAppFunctions = AndroidFunctions;

            MainPage = new MainPage();

        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public static void PermissionsChanged()
        {
            //Call to update permissions screen
            if (PermissionsPage != null) PermissionsPage.UpdatePermissions();
        }

        public static void ChangeContactsSettings(bool hideNoPhone, bool hideNoError, bool showErrorDouble, bool showErrorFormat)
        {
            //Update contacts UI and check again
            if (ContactsPage != null) ContactsPage.UpdateContactsView(hideNoPhone, hideNoError, showErrorDouble, showErrorFormat);
        }

    }

}
