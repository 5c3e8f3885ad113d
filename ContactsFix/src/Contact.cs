/*
 * Holds one address-book entry and works out its error state. ErrorFormat is computed from Numbers
 * through PhoneDetail.IsWrongFormat, so it is false for an empty list. HasErrors joins ErrorFormat
 * with the two flags that are set from outside, and ErrorString and ThumbImage turn that state
 * into display text and a picture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ContactsFix.Helpers;
using Xamarin.Forms;

namespace ContactsFix
{
    /// <summary>
    /// One entry of the address book, as the contacts list shows it.
    /// </summary>
    public class Contact
    {
        public string Id { get; set; }
        public string Name { get; set; }
        // The photo_thumb_uri of the contact, null without a photo.
        public string Thumb { get; set; }
        public List<string> Numbers { get; set; } = new List<string>();

        public bool ErrorNoNumber { get; set; }
        public bool ErrorDouble { get; set; }
        public bool ErrorFormat => Numbers.Any(PhoneDetail.IsWrongFormat);
        public bool IsVisible { get; set; }

        public bool HasErrors => ErrorNoNumber || ErrorDouble || ErrorFormat;

        /// <summary>
        /// Gives the translated names of the errors that are set, in the fixed order no number,
        /// double, format, joined by ", ". With no error set it is empty.
        /// </summary>
        public string ErrorString
        {
            get
            {
                var errors = new List<string>();
                if (ErrorNoNumber) errors.Add(TranslateExtension.ProvideValue("No Number"));
                if (ErrorDouble) errors.Add(TranslateExtension.ProvideValue("Double Entry"));
                if (ErrorFormat) errors.Add(TranslateExtension.ProvideValue("Wrong Format"));
                return string.Join(", ", errors);
            }
        }

        public ImageSource ThumbImage => string.IsNullOrEmpty(Thumb) ? null : App.MainAppFunctions.LoadFromContentUri(new Uri(Thumb));
    }
}
