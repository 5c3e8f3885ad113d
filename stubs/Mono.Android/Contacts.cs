// Stand-in for Android's contacts provider (ContactsContract, ContentResolver, ICursor, Uri):
// the provider's tables are rows loaded from a JSON file, under Android's own URIs and columns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Provider;

namespace Android.Net
{
	public class Uri
	{
		readonly string text;

		Uri(string text) => this.text = text;

		/// <summary>
		/// Parse keeps the text as given, and two Uris with the same text are not Equal here,
		/// unlike Android's Uri, which compares by its string.
		/// </summary>
		public static Uri Parse(string uriString) => new Uri(uriString);

		public override string ToString() => text;
	}
}

namespace Android.Database
{
	public interface ICursor : IDisposable
	{
		int ColumnCount { get; }
		bool MoveToFirst();
		bool MoveToNext();
		int GetColumnIndex(string columnName);
		string GetColumnName(int columnIndex);
		string GetString(int columnIndex);
		void Close();
	}
}

namespace Android.Content
{
	public class ContentResolver
	{
		/// <summary>
		/// The sort order is ignored and only a selection of the form "column = ?" with one
		/// argument is taken, unlike Android, which hands SQL selections and the sort order to the
		/// provider.
		/// </summary>
		public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
			ContactsProvider.Query(uri.ToString(), projection, selection, selectionArgs);

		public Stream OpenInputStream(Android.Net.Uri uri) => ContactsProvider.OpenPhoto(uri.ToString());
	}
}

namespace Android.Provider
{
	public static class ContactsContract
	{
		public const string Authority = "content://com.android.contacts/";

		public static class Contacts
		{
			public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse(Authority + "contacts");
			public const string ContentItemType = "vnd.android.cursor.item/contact";

			public static class InterfaceConsts
			{
				public const string Id = "_id";
				public const string DisplayName = "display_name";
				public const string PhotoThumbnailUri = "photo_thumb_uri";
			}

			public static Android.Net.Uri GetLookupUri(long contactId, string lookupKey) =>
				Android.Net.Uri.Parse(Authority + "contacts/lookup/" + lookupKey + "/" + contactId);
		}

		public static class CommonDataKinds
		{
			public static class Phone
			{
				public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse(Authority + "data/phones");
				public const string Number = "data1";
				public const string NormalizedNumber = "data4";

				public static class InterfaceConsts
				{
					public const string Type = "data2";
				}
			}

			public static class Email
			{
				public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse(Authority + "data/emails");
				public const string Address = "data1";

				public static class InterfaceConsts
				{
					public const string Data1 = "data1";
					public const string Data4 = "data4";
					public const string Type = "data2";
				}
			}

			public static class StructuredPostal
			{
				public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse(Authority + "data/postals");
				public const string Street = "data4";
				public const string City = "data7";
				public const string Region = "data8";
				public const string Postcode = "data9";
				public const string Country = "data10";

				public static class InterfaceConsts
				{
					public const string Data1 = "data1";
					public const string Type = "data2";
				}
			}
		}
	}

	/// <summary>
	/// The address book: a JSON object whose members are the tables ("contacts", "data/phones",
	/// "data/emails", "data/postals"), each an array of rows keyed by column, and "photos", the
	/// base64 bytes of each photo URI.
	/// </summary>
	public static class ContactsProvider
	{
		static readonly Regex ColumnEqualsArgument = new Regex(@"^\s*(\w+)\s*=\s*\?\s*$");
		static Dictionary<string, List<Dictionary<string, string>>> tables = new Dictionary<string, List<Dictionary<string, string>>>();
		static Dictionary<string, byte[]> photos = new Dictionary<string, byte[]>();

		public static void Load(string jsonPath)
		{
			using var document = JsonDocument.Parse(File.ReadAllText(jsonPath));
			var newTables = new Dictionary<string, List<Dictionary<string, string>>>();
			var newPhotos = new Dictionary<string, byte[]>();
			foreach (var member in document.RootElement.EnumerateObject())
			{
				if (member.Name == "photos")
					foreach (var photo in member.Value.EnumerateObject())
						newPhotos[photo.Name] = Convert.FromBase64String(photo.Value.GetString());
				else
					newTables[member.Name] = member.Value.EnumerateArray()
						.Select(row => row.EnumerateObject().ToDictionary(c => c.Name, c => c.Value.ValueKind == JsonValueKind.Null ? null : c.Value.ToString()))
						.ToList();
			}
			tables = newTables;
			photos = newPhotos;
		}

		internal static Android.Database.ICursor Query(string uri, string[] projection, string selection, string[] selectionArgs)
		{
			if (!uri.StartsWith(ContactsContract.Authority) || !tables.TryGetValue(uri.Substring(ContactsContract.Authority.Length), out var table))
				return null;
			var rows = table;
			if (selection != null)
			{
				var match = ColumnEqualsArgument.Match(selection);
				if (!match.Success || selectionArgs == null || selectionArgs.Length != 1)
					throw new ArgumentException("the provider takes selections of the form 'column = ?': " + selection);
				rows = rows.Where(r => r.GetValueOrDefault(match.Groups[1].Value) == selectionArgs[0]).ToList();
			}
			var columns = projection ?? table.SelectMany(r => r.Keys).Distinct().ToArray();
			return new Cursor(columns, rows.Select(r => columns.Select(c => r.GetValueOrDefault(c)).ToArray()).ToList());
		}

		internal static Stream OpenPhoto(string uri) =>
			photos.TryGetValue(uri, out var bytes) ? new MemoryStream(bytes) : throw new FileNotFoundException("no photo at " + uri);

		sealed class Cursor : Android.Database.ICursor
		{
			readonly string[] columns;
			readonly List<string[]> rows;
			int position = -1;

			public Cursor(string[] columns, List<string[]> rows)
			{
				this.columns = columns;
				this.rows = rows;
			}

			public int ColumnCount => columns.Length;

			public bool MoveToFirst() => Move(0);
			public bool MoveToNext() => Move(position + 1);

			bool Move(int to)
			{
				position = Math.Min(to, rows.Count);
				return position < rows.Count;
			}

			public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
			public string GetColumnName(int columnIndex) => columns[columnIndex];

			/// <summary>
			/// Off a row this throws InvalidOperationException, where Android's cursors throw
			/// CursorIndexOutOfBoundsException.
			/// </summary>
			public string GetString(int columnIndex) =>
				position >= 0 && position < rows.Count ? rows[position][columnIndex] : throw new InvalidOperationException("the cursor is not on a row");

			/// <summary>
			/// Close and Dispose do nothing here, so the cursor stays readable after them; an
			/// Android cursor can no longer be read once closed.
			/// </summary>
			public void Close() { }
			public void Dispose() { }
		}
	}
}
