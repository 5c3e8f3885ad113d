/*
 * Code-behind for a master-detail page built from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsPage : MasterDetailPage
    {
        public ContactsPage()
        {
            // Creates the XAML-declared elements; they are null before this call.
            InitializeComponent();
        }
    }
}
