/*
 * Drives the whole app through a Handset, the way a user would. Each test starts a new phone with
 * Started or OnContacts, sends typed lines (tap, toggle, menu, back, allow, deny, launch) and
 * checks the screen text printed after each line. Some tests also check the static state the app
 * leaves behind: Application.Current.MainPage, the popup stack and the current culture. These
 * statics are shared, which is why Phones turns off parallel runs for the assembly. A tap names
 * its view by text the view shows, so Begin and Next stand for the two buttons by a piece of their
 * label.
 */
using System.Globalization;
using System.Linq;
using ContactsFix.Helpers;
using Plugin.Multilingual;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using static ContactsFix.Tests.Phones;

namespace ContactsFix.Tests
{
    /// <summary>Each job of the app, from the start, through the phone.</summary>
    public class JobTests
    {
        [Fact]
        public void StartShowsTheWelcomePage()
        {
            // Launch alone, with no input line, must already show the whole welcome page.
            Started(out var screen);

            Assert.Contains("Contacts Fix", screen);
            Assert.Contains("Open this app and give it the necessary permissions.", screen);
            Assert.Contains("{card}", screen);
            Assert.Contains("Contacts -> Settings -> Sort by -> Name.", screen);
            Assert.Contains("[ We must ensure", screen);
        }

        [Fact]
        public void AboutFromBothMenusShowsTheVersionAndOpensTheWebpage()
        {
            // The About item is checked from the menu of the welcome page and, further down, from
            // a fresh phone on the contacts page.
            var phone = Started(out _);
            phone.Send("menu");
            var about = phone.Send("tap About");
            Assert.Contains("---- popup ----", about);
            // The leading space stops the match from landing inside a longer number such as 11.0.
            Assert.Contains(" 1.0", about);

            // The link goes through the Essentials launcher, which sends a VIEW intent to the
            // activity with the URI's absolute form.
            Assert.Contains("opened: android.intent.action.VIEW https://projects.example/contactsfix", phone.Send("tap https://projects.example/contactsfix"));

            phone = OnContacts(out _);
            phone.Send("menu");
            Assert.Contains(" 1.0", phone.Send("tap About"));
        }

        [Fact]
        public void SevenTapsOnTheCardSwitchToEnglishAndRebuildTheWelcomePage()
        {
            var phone = Started(out _);
            // A non-English culture is set first, so the switch on the seventh tap shows as a
            // change of CurrentCultureInfo.
            CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo("it");
            for (int i = 0; i < 6; i++)
                phone.Send("tap Sort by");
            // After six taps MainPage is still the bare MainPage, not wrapped in a NavigationPage,
            // so no rebuild has happened yet.
            Assert.IsType<MainPage>(Application.Current.MainPage);

            var screen = phone.Send("tap Sort by");

            Assert.Equal("en", CrossMultilingual.Current.CurrentCultureInfo.Name);
            // The cast throws unless the seventh tap replaced MainPage with a NavigationPage
            // holding a new MainPage.
            Assert.IsType<MainPage>(((NavigationPage)Application.Current.MainPage).CurrentPage);
            Assert.Contains("[ We must ensure", screen);
        }

        [Fact]
        public void BeginWithoutThePermissionAsksForItAndFollowsTheAnswer()
        {
            var phone = Started(out _);
            // Without the permission, Begin shows the failure mark; the READ_CONTACTS request only
            // comes on Next.
            Assert.Contains("❌", phone.Send("tap " + Begin));

            Assert.Contains("dialog: allow ContactsFix to android.permission.READ_CONTACTS?", phone.Send("tap " + Next));
            var denied = phone.Send("deny");
            Assert.Contains("❌", denied);
            // A denial keeps the permissions page inside the NavigationPage, so Next can be tapped
            // a second time.
            Assert.IsType<PermissionsPage>(((NavigationPage)Application.Current.MainPage).CurrentPage);

            phone.Send("tap " + Next);
            phone.Send("allow");
            // Allowing replaces the whole MainPage with the contacts page instead of pushing it
            // onto the navigation stack.
            Assert.IsType<ContactsPage>(Application.Current.MainPage);
        }

        [Fact]
        public void BeginWithThePermissionOpensTheContacts()
        {
            var phone = OnContacts(out _);
            // Back and launch restart the app on the same handset, which keeps the permission
            // granted by OnContacts. Begin then leads straight to the contacts with no dialog.
            phone.Send("back");

            phone.Send("launch");
            var screen = phone.Send("tap " + Begin);

            Assert.IsType<ContactsPage>(Application.Current.MainPage);
            Assert.Contains("* Carla Rossi | Double Entry", screen);
        }

        [Fact]
        public void LoadingListsEachContactWithItsErrorsAndToastsTheTotal()
        {
            OnContacts(out var screen);

            // The sample book holds eight contacts; the default filters hide the one without a
            // phone number, so the toast counts seven.
            Assert.Contains("toast: Total contacts:7", screen);
            // The newline right after the name shows that a contact with no errors gets no error
            // suffix.
            Assert.Contains("* Alice Martin\n", screen);
            Assert.Contains("* Eva Mueller | Wrong Format", screen);
            Assert.Contains("* Daniel Weber | Double Entry", screen);
            Assert.DoesNotContain("Bruno", screen);
            // ProgressValue ends at eight here and at two for the two-contact book in RuleTests:
            // the count of contacts read, hidden ones included.
            Assert.Equal(8, App.ProgressValue);
        }

        [Fact]
        public void TheMenuSwitchesRefilterTheList()
        {
            var phone = OnContacts(out _);
            phone.Send("menu");

            // Showing contacts without a phone number brings back the hidden one, so 7 becomes 8.
            var screen = phone.Send("toggle Without Phone Number");
            Assert.Contains("toast: Total contacts:8", screen);
            Assert.Contains("* Bruno Keller | No Number", screen);

            // Turning off Without Errors drops the error-free contacts and leaves the four flagged
            // ones. Toggles add up, so each count below depends on every switch flipped above it.
            screen = phone.Send("toggle Without Errors");
            Assert.Contains("toast: Total contacts:4", screen);
            Assert.DoesNotContain("Alice", screen);

            Assert.Contains("toast: Total contacts:2", phone.Send("toggle Wrong Format"));
            Assert.Contains("toast: Total contacts:4", phone.Send("toggle Double Entry"));
        }

        [Fact]
        public void TappingAContactShowsItsDetails()
        {
            var phone = OnContacts(out _);

            var alice = phone.Send("tap Alice Martin");
            // Only the text from the popup marker on is checked, so a match can't come from the
            // list printed underneath.
            var popup = alice.Substring(alice.IndexOf("---- popup ----"));
            Assert.Contains("Alice Martin\n[image]", popup);
            Assert.Contains("* +41 79 111 22 33 | 📱", popup);
            Assert.Contains("* alice@example.org | alice@example.org | 🏠", popup);
            Assert.Contains("Seestrasse 12\n8002 Zurich", popup);
            Assert.Contains("* com.whatsapp", popup);
            // A contact without errors gets no error card in its details popup.
            Assert.DoesNotContain("{card}", popup);

            // Back closes the first details popup, so the second one is not stacked on top of it.
            phone.Send("back");
            var eva = phone.Send("tap Eva Mueller");
            // A number in the wrong format carries a warning mark after its type icon, and the
            // popup adds an error card that explains the error.
            Assert.Contains("* +41 (0)79 222-33-44 | 📱 | ⚠", eva);
            Assert.Contains("{card}\n  Phone number not correct because basic number for contact is missing.", eva);
        }

        [Fact]
        public void TappingTheErrorCardShowsTheErrorHelp()
        {
            var phone = OnContacts(out _);
            phone.Send("tap Carla Rossi");

            var screen = phone.Send("tap Phone number not correct because too long");

            // The error help is pushed as a second popup over the details popup instead of
            // replacing it; index 1 is the top of the stack.
            Assert.Equal(2, PopupNavigation.PopupStack.Count);
            Assert.IsType<InfoErrors>(PopupNavigation.PopupStack[1]);
            Assert.Contains("The number must not contain the prefix inside.", screen);
        }

        [Fact]
        public void EditContactOpensThePhonesEditorAndClosesThePopups()
        {
            var phone = OnContacts(out _);
            phone.Send("tap Eva Mueller");
            phone.Send("tap Phone number not correct");

            // Back closes only the error help, so Edit Contact is tapped on the details popup
            // still open beneath it.
            phone.Send("back");
            var screen = phone.Send("tap Edit Contact");

            Assert.Contains("opened: android.intent.action.EDIT content://com.android.contacts/contacts/lookup/3a4b5c-eva/5 (the editor of Eva Mueller)", screen);
            // Opening the editor also empties the popup stack.
            Assert.Empty(PopupNavigation.PopupStack);
        }

        [Fact]
        public void RateAppOpensTheStorePage()
        {
            var phone = OnContacts(out _);
            phone.Send("menu");

            Assert.Contains("opened: android.intent.action.VIEW https://play.google.com/store/apps/details?id=ch.obvenix.contactsfix", phone.Send("tap Rate App"));
        }

        [Fact]
        public void BackClosesTheTopPopupThenThePageHandlesItThenTheAppCloses()
        {
            var phone = Started(out _);
            phone.Send("menu");
            phone.Send("tap About");

            // The first back reaches the top popup through Popup.SendBackPressed and closes it;
            // the menu opened before the popup is still open.
            var screen = phone.Send("back");
            Assert.DoesNotContain("---- popup ----", screen);
            Assert.Contains("[menu open]", screen);
            // With no popup open, the activity's own handler runs, and here the press closes the
            // menu.
            Assert.DoesNotContain("[menu open]", phone.Send("back"));
            // Only a back with nothing left to close shuts the app, which the handset records in
            // Closed.
            Assert.Contains("the app closed", phone.Send("back"));
            Assert.True(phone.Closed);
        }

        [Fact]
        public void AboutPluginsShowsAPluginAndOpensItsLinks()
        {
            var phone = Started(out _);

            // Run executes code on the handset and returns the screen after it. The upper-case
            // argument still shows the plugin's proper name, so the name is matched regardless of
            // case.
            var screen = phone.Run(() => Application.Current.MainPage.Navigation.PushPopupAsync(new AboutPlugins("RG.PLUGINS.POPUP")));
            Assert.Contains("Plugin: Rg.Plugins.Popup", screen);
            Assert.Contains("Version: 1.0.0.0", screen);

            var link = phone.Send("tap https://www.nuget.org/packages/Rg.Plugins.Popup");
            Assert.Contains("opened: android.intent.action.VIEW https://www.nuget.org/packages/rg.plugins.popup", link);
            // The package link goes out in lower case, both as an opened activity and as a
            // broadcast of the same VIEW intent.
            Assert.Contains("broadcast: android.intent.action.VIEW https://www.nuget.org/packages/rg.plugins.popup", link);
            // The forum link keeps the casing of the plugin's display name.
            Assert.Contains("opened: android.intent.action.VIEW https://projects.example/contactsfix/forum/Rg.Plugins.Popup/", phone.Send("tap forum"));

            screen = phone.Run(() => Application.Current.MainPage.Navigation.PushPopupAsync(new AboutPlugins()));
            var popup = screen.Substring(screen.LastIndexOf("---- popup ----"));
            // With no argument every field is empty, but all the labels still show.
            Assert.Contains("Plugin: \nVersion: \nLink: \nForum\n", popup);
        }

        [Fact]
        public void LayoutTextsComeFromTheResourcesAndAnUnknownKeyShowsItself()
        {
            // Null stands in for the service provider, which this lookup never needs outside XAML.
            Assert.Equal("Contacts Fix", new TranslateExtension { Text = "_Title" }.ProvideValue(null));
            // The static overload does the same lookup from code.
            Assert.Equal("Hide Contacts", TranslateExtension.ProvideValue("Hide Contacts"));
            // An unknown key comes back as its own text and doesn't throw.
            Assert.Equal("No Such Key", new TranslateExtension { Text = "No Such Key" }.ProvideValue(null));
            // With Text unset, the result is the empty string.
            Assert.Equal("", new TranslateExtension().ProvideValue(null));
        }
    }
}
