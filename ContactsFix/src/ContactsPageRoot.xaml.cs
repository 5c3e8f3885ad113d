/*
 * Drives a three-step loading screen for the address book, then shows a filtered list of contacts.
 * The first appearance starts loading on a background task. Each stage ends by switching to the
 * main thread and calling the next: ReadContacts, AnalyzeContacts, AnalyzeOver. Each one ticks its
 * step label and starts the next spinner. The analysis flags contacts that have no number or share
 * a number with another contact, and UpdateContactsView turns those flags into the bound Contacts
 * list.
 */
using ContactsFix.Helpers;

using Rg.Plugins.Popup.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace ContactsFix


{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ContactsPageRoot : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set on the first OnAppearing so that returning to the page does not restart the load
        /// sequence.
        /// </summary>
        bool Loaded;

        /// <summary>
        /// Because the class lists INotifyPropertyChanged again, subscribers that go through that
        /// interface get this event. OnPropertyChanged is overridden without calling base, so every
        /// change the page raises goes only here.
        /// </summary>
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged (
                  string propertyName)
            => PropertyChanged?.Invoke (
                this,
                new System.ComponentModel.PropertyChangedEventArgs (propertyName));

        public List<Contact> Contacts { get; set; } = new List<Contact> ();

        /// <summary>
        /// The label's original text, so each progress update rebuilds the suffix rather than
        /// appending to an earlier one.
        /// </summary>
        readonly string Step2Text;

        public ContactsPageRoot ()
        {
            InitializeComponent ();
            // Placeholder row shown until ReadContacts replaces Contacts.
            Contacts.Add (new Contact { Name = "Loading..." });
            this.BindingContext = this;
            App.ContactsPage = this;
            // Must follow InitializeComponent, which creates Step2Count.
            Step2Text = Step2Count.Text;
        }

        protected override void OnAppearing ()
        {
            base.OnAppearing ();
            if (!Loaded)
            {
                Loaded = true;
                Step1Activity.IsRunning = true;
                // Fire-and-forget work; ReadContacts touches controls, so it is posted back to the
                // main thread.
                Task.Factory.StartNew (async () =>
                {
                    // THIS DELAY IS CAUSING ON THE ANDROID STABILITY(App crashes) because of shared media queries crash, DONT REMOVE IT!!!!
                    await Task.Delay (500);
                    var totalContacts = await App.MainAppFunctions.LoadContacts ();
                    Device.BeginInvokeOnMainThread (() => ReadContacts (totalContacts));
                });
            }
        }

        public void ReadContacts (int total)
        {
            Step1Activity.IsRunning = false;
            Step1Label.Text = "✔";
            Step2Activity.IsRunning = true;
            Step2Count.Text = Step2Text + " (  0 / " + total.ToString () + " )";
            // The list is bound before numbers are read, so names appear while step 2 runs.
            Contacts = App.MainAppFunctions.AddressBook;
            OnPropertyChanged (nameof (Contacts));
            // Captured by both tasks below; the progress loop stops once the reading task writes its
            // count here, zero included.
            int totalPhoneNumbers = -1;
            Task.Factory.StartNew (async () =>
            {
                totalPhoneNumbers = await App.MainAppFunctions.ReadPhoneNumbers ();
                System.Console.WriteLine ("Read " + totalPhoneNumbers.ToString () + " numbers");
                Device.BeginInvokeOnMainThread (() => AnalyzeContacts ());
            });

            // Polls every 500 ms, showing App.ProgressValue, until the reading task stores its
            // count in totalPhoneNumbers; then the label shows only the total.
            Task.Factory.StartNew (async () =>
            {
                // A do-while, so at least one progress text is shown even if reading finishes at
                // once.
                do
                {
                    Device.BeginInvokeOnMainThread (() =>
                   Step2Count.Text = Step2Text + " ( " + App.ProgressValue + " / " + total.ToString () + " )");
                    await Task.Delay (500);
                } while (totalPhoneNumbers == -1);
                Device.BeginInvokeOnMainThread (() => Step2Count.Text = Step2Text + " ( " + total.ToString () + " )");
            });
        }

        public void AnalyzeContacts ()
        {
            Step2Activity.IsRunning = false;
            Step2Label.Text = "✔";
            Step3Activity.IsRunning = true;
            // Leaves the page unbound while the flags change; UpdateContactsView, reached through
            // AnalyzeOver, sets BindingContext back to this.
            BindingContext = null;
            Task.Factory.StartNew (async () =>
            {
                // Both analyses return tasks that are already complete, so their loops run one
                // after the other on this background task.
                var numbers = await AnalyzeNoPhone ();
                numbers = numbers + await AnalyzeDoubleEntry ();
                Device.BeginInvokeOnMainThread (() =>
                 {
                     Console.WriteLine ("Read " + numbers.ToString () + " numbers");
                     AnalyzeOver ();
                 });
            });
        }

        public void AnalyzeOver ()
        {
            Step3Activity.IsRunning = false;
            Step3Label.Text = "✔";
            Task.Factory.StartNew (async () =>
            {
                // The loading layout stays up for a second, then fades and shrinks over 500 ms and
                // is hidden 400 ms after that starts.
                await Task.Delay (1000);
                Device.BeginInvokeOnMainThread (() =>
                {
                    LoadingLayout.FadeTo (0, 500);
                    LoadingLayout.LayoutTo (
                        new Rectangle (0, 0, 300, 10), 500);
                });
                await Task.Delay (400);
                Device.BeginInvokeOnMainThread (() =>
                {
                    LoadingLayout.IsVisible = false;
                    UpdateChildrenLayout ();
                });
            });
            // Runs at once on the main thread, so the list is filled before the loading layout
            // goes away. With these flags, contacts lacking a number are hidden unless they carry
            // a double or format error; every other contact stays visible.
            UpdateContactsView (true, false, true, true);
        }

        Task<int> AnalyzeNoPhone ()
        {
            // Only sets the flag and never clears it, so a flag from an earlier run would persist.
            App.MainAppFunctions.AddressBook.ForEach (x =>
            {
                if (!x.Numbers.Any ())
                    x.ErrorNoNumber = true;
            });
            return Task.FromResult (0);
        }
        Task<int> AnalyzeDoubleEntry ()
        {
            // Example: A holds numbers 1 and 2 and B holds 2, so both are flagged. Contacts
            // without numbers are skipped on both sides, so they never get ErrorDouble.
            App.MainAppFunctions.AddressBook.ForEach (x =>
            {
                if (!x.Numbers.Any ())
                    return;
                App.MainAppFunctions.AddressBook.ForEach (y =>
                {
                    // Skipping the same Id means a number repeated inside one contact is not
                    // flagged. Each pair is visited twice, and the work grows with the square of
                    // the contact count.
                    if (x.Id == y.Id)
                        return;
                    if (!y.Numbers.Any ())
                        return;
                    x.Numbers.ForEach (xn =>
                    {
                        y.Numbers.ForEach ((yn) =>
                        {
                            if (xn == yn)
                            {
                                x.ErrorDouble = true;
                                y.ErrorDouble = true;
                            }
                        });
                    });
                });
            });

            return Task.FromResult (0);

        }
        /// <summary>
        /// The hide flags remove contacts, and a show flag brings back a hidden contact that has
        /// that error. When exactly one show flag is set, a contact that is still visible must
        /// carry that error.
        /// </summary>
        public void UpdateContactsView (bool hideNoPhone, bool hideNoError, bool showErrorDouble, bool showErrorFormat)
        {
            BindingContext = null;
            int found = 0;
            App.MainAppFunctions.AddressBook.ForEach (x =>
            {
                bool visible = true;
                if (hideNoError && !x.ErrorDouble && !x.ErrorFormat && !x.ErrorNoNumber)
                    visible = false;
                if (hideNoPhone && x.ErrorNoNumber)
                    visible = false;
                if (!visible)
                {
                    if (showErrorDouble && x.ErrorDouble)
                        visible = true;
                    if (showErrorFormat && x.ErrorFormat)
                        visible = true;
                }
                else if (!showErrorDouble || !showErrorFormat)
                {
                    // With both show flags false, neither check here changes visibility.
                    if (showErrorDouble && !x.ErrorDouble)
                        visible = false;
                    if (showErrorFormat && !x.ErrorFormat)
                        visible = false;
                }

                x.IsVisible = visible;
                if (visible)
                    found++;
            });
            // ToList makes a new list of the visible contacts, whose count equals found.
            Contacts = App.MainAppFunctions.AddressBook.Where (x => x.IsVisible).ToList ();
            // Setting it again after null makes the bindings re-read Contacts.
            BindingContext = this;
            OnPropertyChanged (nameof (Contacts));
            App.MainAppFunctions.ShowToast (TranslateExtension.ProvideValue ("Total contacts") + ":" + found.ToString (), 1);
            return;
        }

        private async void ListView_ItemTapped (object sender, EventArgs e)
        {
            var page = new ContactInfoPage ();
            var id = (sender as XamarinBackgroundKit.Controls.MaterialCard).ClickedCommandParameter.ToString ();
            // Searches only the visible Contacts; if no match is found, null is passed on as
            // BaseContact.
            var baseContact = Contacts.FirstOrDefault (x => x.Id == id);
            await Navigation.PushPopupAsync (page); // Open the PopUp page synchronously and let it load later as we will wait for it once required in the next line
            var info = await App.MainAppFunctions.LoadContactInfo (id);
            info.BaseContact = baseContact;
            page.ContactInfo = info;
        }
    }
}
