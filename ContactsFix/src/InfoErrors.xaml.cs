using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Xamarin.Essentials;

namespace ContactsFix
{
    /// <summary>
    /// The popup that explains the number errors.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoErrors: Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Creates the popup.
        /// </summary>
        public InfoErrors()
        {
            // Builds the animated card and translated error labels from the XAML.
            InitializeComponent();
        }

        /// <summary>
        /// Handles the back button.
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // False reports the press as unhandled, so the default back behaviour still runs.
            return false;
        }

    }
}
