/*
 * Holds what the details popup shows. ContactDetail gathers one contact's fields, numbers,
 * e-mails, links and address, while PhoneDetail and AddressDetail each hold a single entry. Each
 * list height grows by 25 per row, and Picture loads the photo only when PhotoUrl is non-empty.
 * PhoneDetail.IsWrongFormat is the one format check, used by both HasError and
 * Contact.ErrorFormat.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ContactsFix
{
    /// <summary>
    /// Everything the details popup shows of one contact, read by AppFunctions.LoadContactInfo.
    /// </summary>
    public class ContactDetail
    {
        // The RowHeight of the popup's lists.
        const int RowHeight = 25;

        public string Lookup { get; set; }
        public string Account { get; set; }
        public string Label { get; set; }
        public string LastTimeContacted { get; set; }
        public string TimesContacted { get; set; }
        public string PhotoUrl { get; set; }
        public string DisplayName { get; set; }
        public string Updated { get; set; }
        public string Starred { get; set; }
        public string DefaultNumber { get; set; }
        public string AccountType { get; set; }
        public int Links { get; set; }
        public List<string> LinkTypes { get; set; } = new List<string>();
        public List<PhoneDetail> Numbers { get; set; } = new List<PhoneDetail>();
        public List<PhoneDetail> Emails { get; set; } = new List<PhoneDetail>();
        public AddressDetail Address { get; set; } = new AddressDetail();
        public Contact BaseContact { get; set; }

        public ImageSource Picture => string.IsNullOrEmpty(PhotoUrl) ? null : App.MainAppFunctions.LoadFromContentUri(new Uri(PhotoUrl));

        /// <summary>
        /// Three numbers give 75 and an empty list gives 0, so an empty list takes no height.
        /// </summary>
        public int HeightPhoneList => Numbers.Count * RowHeight;
        public int HeightEmailList => Emails.Count * RowHeight;
        public int HeightLinkList => LinkTypes.Count * RowHeight;
    }

    /// <summary>
    /// A phone number or an e-mail address of a contact, with its Android type code.
    /// </summary>
    public class PhoneDetail
    {
        // The characters that the _Error41 text forbids in a number.
        static readonly char[] WrongFormatCharacters = "[]()<>!:,;-".ToCharArray();

        public string Label { get; set; }
        public string Number { get; set; }
        public string Normalized { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// The codes "4" and "5" share the fax icon, and any other value, null included, falls to
        /// the plain phone.
        /// </summary>
        public string TypeIcon
        {
            get
            {
                switch (Type)
                {
                    case "1": return "🏠";
                    case "2": return "📱";
                    case "3": return "🏢";
                    case "4":
                    case "5": return "📠";
                    default: return "☎";
                }
            }
        }

        public bool HasError => IsWrongFormat(Number);

        /// <summary>
        /// A null number counts as well formed. "+49 (30) 123" is wrong because of its parentheses,
        /// while "+4930123" passes, since neither '+' nor a space is in the forbidden set.
        /// </summary>
        public static bool IsWrongFormat(string number) => number != null && number.IndexOfAny(WrongFormatCharacters) >= 0;
    }

    /// <summary>
    /// The postal address of a contact.
    /// </summary>
    public class AddressDetail
    {
        public string Address { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// For postal addresses "1" gives the house and "2" the office, and any other value, null
        /// included, gives the pin.
        /// </summary>
        public string TypeIcon => Type == "1" ? "🏠" : Type == "2" ? "🏢" : "📍";
    }
}
