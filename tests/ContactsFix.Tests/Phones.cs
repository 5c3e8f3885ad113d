using System;
using System.IO;
using System.Text.Json;
using Phone;
using Xunit;

// The app keeps its state in statics (Application.Current, App.MainAppFunctions, the popup stack).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ContactsFix.Tests
{
    static class Phones
    {
        // The texts that the welcome page's Begin button and the permissions page's Next button show.
        public const string Begin = "We must ensure";
        public const string Next = "An error occurred";

        public static string Sample => Path.Combine(AppContext.BaseDirectory, "contacts.json");

        public static Handset Started(out string screen, string book = null)
        {
            var phone = new Handset(book ?? Sample);
            screen = phone.Launch();
            return phone;
        }

        /// <summary>A phone past Begin, Next and allow, on the loaded contacts list.</summary>
        public static Handset OnContacts(out string screen, string book = null)
        {
            var phone = Started(out _, book);
            phone.Send("tap " + Begin);
            phone.Send("tap " + Next);
            screen = phone.Send("allow");
            return phone;
        }

        /// <summary>An address book file made of the given tables.</summary>
        public static string Book(object tables)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, JsonSerializer.Serialize(tables));
            return path;
        }
    }
}
