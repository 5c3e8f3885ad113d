/*
 * Checks the rules under the jobs directly on the app's objects, without going through the screen
 * text. Tests cover the error flags of each contact after a full load and the characters that
 * count as wrong format. They also cover the four switches of App.ChangeContactsSettings and the
 * loading calls of App.MainAppFunctions, run against the sample book or a small book written with
 * Phones.Book. Tests that read App.MainAppFunctions or App.ContactsPage start a handset first.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static ContactsFix.Tests.Phones;

namespace ContactsFix.Tests
{
    /// <summary>The rules that the jobs rest on: reading the address book, the analysis and the filters.</summary>
    public class RuleTests
    {
        [Fact]
        public void AnalysisFlagsNoNumberSharedNumbersAndWrongFormat()
        {
            OnContacts(out _);
            // Display names are unique in the sample book; ToDictionary would throw on a
            // duplicate.
            var book = App.MainAppFunctions.AddressBook.ToDictionary(c => c.Name);

            Assert.True(book["Bruno Keller"].ErrorNoNumber);
            // Both contacts that share a number carry the flag, not just one of them.
            Assert.True(book["Carla Rossi"].ErrorDouble);
            Assert.True(book["Daniel Weber"].ErrorDouble);
            // Felix holds one number twice: that is no double entry.
            Assert.False(book["Felix Huber"].HasErrors);
            Assert.True(book["Eva Mueller"].ErrorFormat);
            // ErrorString uses the same words as the suffix shown in the list.
            Assert.Equal("Wrong Format", book["Eva Mueller"].ErrorString);
            Assert.False(book["Alice Martin"].HasErrors);
        }

        [Fact]
        public void WrongFormatIsAnyCharacterThatTheErrorHelpForbids()
        {
            // Each character is put alone inside an otherwise valid number, so a failure names the
            // character that was missed.
            foreach (var c in "[]()<>!:,;-")
                Assert.True(new PhoneDetail { Number = "+41 79 " + c + "123" }.HasError, "flags " + c);
            Assert.False(new PhoneDetail { Number = "+41 79 123 45 67" }.HasError);
            // A plus sign and digits alone pass, and so do the spaces above.
            Assert.False(new Contact { Numbers = { "+41791234567" } }.ErrorFormat);
            // One bad number among good ones is enough to flag the whole contact.
            Assert.True(new Contact { Numbers = { "+41791234567", "079/123;45" } }.ErrorFormat);
        }

        [Fact]
        public void FiltersHideContactsThenNarrowToOneError()
        {
            OnContacts(out _);
            // Only first names are compared, which keeps the expected arrays short.
            string[] Visible() => App.ContactsPage.Contacts.Select(c => c.Name.Split(' ')[0]).ToArray();

            // With both error switches on and the first two flags off, all eight contacts show,
            // including the one without a number.
            App.ChangeContactsSettings(false, false, true, true);
            Assert.Equal(8, Visible().Length);

            // Both of the first flags on removes the error-free contacts and the one without a
            // number, leaving three in name order.
            App.ChangeContactsSettings(true, true, true, true);
            Assert.Equal(new[] { "Carla", "Daniel", "Eva" }, Visible());

            App.ChangeContactsSettings(false, false, true, false);
            // With one error switch off, the list narrows to contacts with the other error: double
            // entries alone leave the two that share a number.
            Assert.Equal(new[] { "Carla", "Daniel" }, Visible());

            App.ChangeContactsSettings(false, false, false, true);
            Assert.Equal(new[] { "Eva" }, Visible());
        }

        [Fact]
        public async Task LoadContactsSortsByNameAndReadPhoneNumbersCountsWithProgress()
        {
            // The two contacts are out of name order, and one of them has two numbers.
            Started(out _, Book(new System.Collections.Generic.Dictionary<string, object>
            {
                ["contacts"] = new[] { new { _id = "1", display_name = "Zoe" }, new { _id = "2", display_name = "Anna" } },
                ["data/phones"] = new[] { new { contact_id = "1", data1 = "111" }, new { contact_id = "2", data1 = "222" }, new { contact_id = "2", data1 = "333" } },
            }));
            var app = App.MainAppFunctions;

            // LoadContacts returns the count of contacts read and leaves AddressBook sorted by
            // name.
            Assert.Equal(2, await app.LoadContacts());
            Assert.Equal(new[] { "Anna", "Zoe" }, app.AddressBook.Select(c => c.Name));
            // ReadPhoneNumbers returns the count of phone rows (three), while ProgressValue counts
            // contacts (two).
            Assert.Equal(3, await app.ReadPhoneNumbers());
            Assert.Equal(2, App.ProgressValue);
            // Numbers attach by contact_id, so after sorting, the first entry holds both numbers
            // of id 2.
            Assert.Equal(new[] { "222", "333" }, app.AddressBook[0].Numbers);
        }

        [Fact]
        public async Task LoadContactInfoReadsEveryTableOfTheContact()
        {
            Started(out _);

            // The contact is looked up by its id as a string, and its rows are gathered from each
            // table.
            var alice = await App.MainAppFunctions.LoadContactInfo("1");
            Assert.Equal("Alice Martin", alice.DisplayName);
            Assert.Equal("1a2b3c-alice", alice.Lookup);
            Assert.Equal(new[] { "2", "3" }, alice.Numbers.Select(n => n.Type));
            Assert.Equal(50, alice.HeightPhoneList);
            Assert.Equal("+41441002030", alice.Numbers[1].Normalized);
            Assert.Equal(new[] { "alice@example.org", "a.martin@example.com" }, alice.Emails.Select(e => e.Number));
            Assert.Equal(("Seestrasse 12", "Zurich", "8002", "ZH", "Switzerland", "🏠"),
                (alice.Address.Street, alice.Address.City, alice.Address.PostCode, alice.Address.Region, alice.Address.Country, alice.Address.TypeIcon));
            Assert.Equal(new[] { "com.google", "com.whatsapp" }, alice.LinkTypes);

            // An unknown id gives an empty result instead of null: no name and an empty number
            // list.
            var nobody = await App.MainAppFunctions.LoadContactInfo("99");
            Assert.Null(nobody.DisplayName);
            Assert.Empty(nobody.Numbers);
        }
    }
}
