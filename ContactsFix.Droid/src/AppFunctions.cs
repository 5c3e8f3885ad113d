/*
 * Implements the Android side of IAppInterface for one Activity, reading the device address book
 * through ContentResolver queries on ContactsContract and launching system intents. LoadContacts
 * fills the shared AddressBook list with id, name and thumbnail per contact. ReadPhoneNumbers then
 * walks that same list and issues one phone query per contact, so it depends on LoadContacts
 * having run first. LoadContactInfo queries the contact, phone, email and postal tables for one id
 * and builds a ContactDetail. The queries need the ReadContacts permission, which
 * HasContactPermission checks and RequestContactPermission asks for.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Provider;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.IO;
using System.Collections.Generic;

namespace ContactsFix.Droid
{
	class AppFunctions : IAppInterface
	{
		/// <summary>
		/// Every query, intent and toast goes through this activity; AppVersion is the only member
		/// that checks it for null.
		/// </summary>
		private readonly Activity activity;

		/// <summary>
		/// Shared contact list: LoadContacts clears and refills it, and ReadPhoneNumbers adds
		/// numbers to its entries.
		/// </summary>
		public List<Contact> AddressBook { set; get; } = new List<Contact>();
		
		public string AppVersion { 
			get {
				if (activity != null) {
					// VersionName comes from this app's own package info; flags 0 requests no
					// extra package data.
					return activity.ApplicationContext.PackageManager.GetPackageInfo(activity.ApplicationContext.PackageName, 0).VersionName;
				}
				// Placeholder returned when no activity is attached.
				return "-";
			}
		}

		public AppFunctions(Activity baseActivity)
        {
			activity = baseActivity;
		}

		public bool HasAllPermissions()
		{
			// Only the contacts permission is checked, so this gives the same answer as
			// HasContactPermission.
			if (!HasContactPermission())
				return false;
			return true;
		}

		public bool HasContactPermission()
		{
			if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity.Application.ApplicationContext, Android.Manifest.Permission.ReadContacts) != Permission.Granted)
			{
				return false;
			}
			return true;
		}

		public void RequestContactPermission()
		{
			if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity.Application.ApplicationContext, Android.Manifest.Permission.ReadContacts) != Permission.Granted)
			{
				// The request is made only if the permission is not yet granted. The answer
				// arrives asynchronously in MainActivity.OnRequestPermissionsResult with request
				// code 100, which then calls App.PermissionsChanged.
				Android.Support.V4.App.ActivityCompat.RequestPermissions(activity, new string[] { Android.Manifest.Permission.ReadContacts }, 100);
			}
		}

		public async Task<int> LoadContacts() {
			var total = 0;
			
			ContentResolver cr = activity.ContentResolver;
			Android.Net.Uri uri = ContactsContract.Contacts.ContentUri;
			string[] projection = new string[] { ContactsContract.Contacts.InterfaceConsts.Id, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.Contacts.InterfaceConsts.PhotoThumbnailUri };
			// The list is cleared before the query. If the query throws, the list keeps only the
			// contacts read before the failure, and total counts those same rows.
			AddressBook.Clear();
			Contact newContact;
			try {
				using (var cursor = cr.Query(uri, projection, null, null, null)) {
					// A null cursor or an empty result skips the loop, leaving the list empty and
					// total at 0.
					if (cursor != null && cursor.MoveToFirst()) {
						do {
							total++;
							newContact = new Contact {
								Id = cursor.GetString(cursor.GetColumnIndex(projection[0])),
								Name = cursor.GetString(cursor.GetColumnIndex(projection[1])),
								Thumb = cursor.GetString(cursor.GetColumnIndex(projection[2]))
							};
							AddressBook.Add(newContact);
						}
						while (cursor.MoveToNext());
					}
					// Sorted by Name with culture-aware string comparison, so the order is
					// alphabetical rather than the provider's order.
					AddressBook.Sort((x, y) => x.Name.CompareTo(y.Name));
				}
			} catch (Exception ex) {
				System.Console.WriteLine("Exception on reading address book: " + ex.Message);
			}
			// The work above runs synchronously, so the returned task is already complete.
			return await Task.FromResult(total);
		}

		public async Task<int> ReadPhoneNumbers() {
			var total = 0;
			// Progress restarts at 0 and rises by one per contact, so it ends equal to
			// AddressBook.Count; for example, 250 contacts leave ProgressValue at 250.
			App.ProgressValue = 0;
			
			string[] projection = new string[] { ContactsContract.CommonDataKinds.Email.InterfaceConsts.Data1 };
			Android.Net.Uri uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
			AddressBook.ForEach(x => { 
				// There is one query per contact, filtered by contact_id, so the cost grows with
				// the size of AddressBook.
				var cursorP = activity.Application.ApplicationContext.ContentResolver.Query(uri, projection, "contact_id = ?", new string[] { x.Id }, null);
				App.ProgressValue++;
				while (cursorP.MoveToNext()) {
					// total counts phone rows across all contacts, not contacts. Numbers are
					// appended to each contact's Numbers without clearing it first.
					total++;
					string number = cursorP.GetString(cursorP.GetColumnIndex(projection[0]));
					x.Numbers.Add(number);
				}
				cursorP.Close();
			});
			return await Task.FromResult(total);
		}

		public ImageSource LoadFromContentUri(Uri uri)
		{
			ContentResolver contentResolver = activity.Application.ApplicationContext.ContentResolver;
			// Stream is a factory, so the content URI is opened only when the image is loaded. The
			// System.Uri is turned into an Android Uri through its string form.
			var imageStream = new StreamImageSource {
				Stream = cancellationToken => Task.FromResult(contentResolver.OpenInputStream(Android.Net.Uri.Parse(uri.ToString())))
			};
			return imageStream;
		}

		public Task<ContactDetail> LoadContactInfo(string id) {
			var result = new ContactDetail();

			try {
				// select * from contacts where _id = id
				Android.Net.Uri uri = ContactsContract.Contacts.ContentUri;
				// A null projection returns every column. Only the first row is read, since _id
				// matches at most one contact.
				using (var cursorC = activity.ContentResolver.Query(uri, null, "_id = ?", new string[] { id }, null)) {
					if (cursorC.MoveToFirst()) {
						int columnsNumber = cursorC.ColumnCount;

						// Read all the columns
						var columns = new Dictionary<string, string>(columnsNumber);
						for (int i = 0; i < columnsNumber; i++) {
							// Copying by column name lets absent columns fall back to the defaults
							// below instead of failing on a missing index.
							columns[cursorC.GetColumnName(i)] = cursorC.GetString(i);
						}
						result.Lookup = columns.GetValueOrDefault("lookup", "");
						result.Account = columns.GetValueOrDefault("account_name", "");
						result.Label = columns.GetValueOrDefault("phonebook_label", "-");
						result.LastTimeContacted = columns.GetValueOrDefault("last_time_contacted", null);
						result.TimesContacted = columns.GetValueOrDefault("times_contacted", null);
						result.PhotoUrl = columns.GetValueOrDefault("photo_uri", "");
						result.DisplayName = columns.GetValueOrDefault("display_name", "");
						result.Updated = columns.GetValueOrDefault("contact_last_updated_timestamp", "");
						result.Starred = columns.GetValueOrDefault("starred", "");
						result.DefaultNumber = columns.GetValueOrDefault("default_number", "");
						result.AccountType = columns.GetValueOrDefault("account_type", "");
						// A missing link_count counts as 1. A non-numeric value throws, which
						// skips the phone, email and postal sections.
						result.Links = int.Parse(columns.GetValueOrDefault("link_count", "1"));
					}
				}

				// Read numbers for specific contact
				// select * from phone where contact_id = id
				uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
				using (var cursorC = activity.ContentResolver.Query(uri, null, "contact_id = ?", new string[] { id }, null)) {
					bool atStart = true;
					while (cursorC.MoveToNext()) {
						int columnsNumber = cursorC.ColumnCount;
						var columns = new Dictionary<string, string>(columnsNumber);
						for (int i = 0; i < columnsNumber; i++) {
							columns[cursorC.GetColumnName(i)] = cursorC.GetString(i);
						}

						string number = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.Number));
						string normalized = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.NormalizedNumber));
						string type = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type));
						string label = "";

						// Link types come from the first phone row only. With link_count 3, keys
						// link_type1 to link_type3 are read, and a missing key yields null.
						if (atStart) {
							for (var i = 0; i < result.Links; i++) {
								result.LinkTypes.Add(columns.GetValueOrDefault($"link_type{i+1}"));
							}
							atStart = false;
						}

						// Get Phone book contacts
						result.Numbers.Add(new PhoneDetail {
							Label = label,
							Number = number,
							Normalized = normalized,
							Type = type						
						});
					}
				}

				// Read email addresses for specific contact
				// select * from email where contact_id = id
				uri = ContactsContract.CommonDataKinds.Email.ContentUri;
				using (var cursorC = activity.ContentResolver.Query(uri, null, "contact_id = ?", new string[] { id }, null)) {
					while (cursorC.MoveToNext()) {
						string email = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.Email.Address));
						string normalized = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.Email.InterfaceConsts.Data4));
						string type = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.Email.InterfaceConsts.Type));
						string label = "";

						// Get Email book contacts
						result.Emails.Add(new PhoneDetail {
							Label = label,
							Number = email,
							Normalized = normalized,
							Type = type
						});
					}
				}

				// Read address for specific contact
				// select * from postal where contact_id = id
				uri = ContactsContract.CommonDataKinds.StructuredPostal.ContentUri;
				using (var cursorC = activity.ContentResolver.Query(uri, null, "contact_id = ?", new string[] { id }, null)) {
					// Each postal row overwrites the same Address fields, so for a contact with
					// several addresses the last row's values remain.
					while (cursorC.MoveToNext()) {
						// Get postal contacts
						result.Address.City = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.StructuredPostal.City));
						result.Address.Country = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.StructuredPostal.Country));
						result.Address.Street = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.StructuredPostal.Street));
						result.Address.Address = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.StructuredPostal.InterfaceConsts.Data1));
						result.Address.PostCode = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.StructuredPostal.Postcode));
						result.Address.Region = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.StructuredPostal.Region));
						result.Address.Type = cursorC.GetString(cursorC.GetColumnIndex(ContactsContract.CommonDataKinds.StructuredPostal.InterfaceConsts.Type));
					}
				}

			}
			catch (Exception ex) {
				// Failures are logged, and the partly filled result is still returned.
				System.Console.WriteLine("Exception on reading contact info: " + ex.Message);
			}
			return Task.FromResult(result);
		}
			
		public void EditContact(string id, string lookup) {
			// id must parse as a long, or the parse exception propagates to the caller. id and
			// lookup together form the lookup URI given to the editor.
			Android.Net.Uri selectedContactUri = ContactsContract.Contacts.GetLookupUri(long.Parse(id), lookup);
			Intent intent = new Intent(Intent.ActionEdit);
			intent.SetDataAndType(selectedContactUri, ContactsContract.Contacts.ContentItemType);
			// Hands the edit to the system contacts editor; no result comes back to this app.
			activity.StartActivity(intent);
		}

		/// <summary>
		/// The plugins the app is built with, each version read from its loaded assembly.
		/// </summary>
		public List<AppPlugin> AppPlugins { get; } = new List<AppPlugin> {
			LoadedPlugin(typeof(Rg.Plugins.Popup.Popup), "https://www.nuget.org/packages/Rg.Plugins.Popup"),
			LoadedPlugin(typeof(Plugin.Multilingual.CrossMultilingual), "https://www.nuget.org/packages/Plugin.Multilingual"),
			LoadedPlugin(typeof(Xamarin.Essentials.Launcher), "https://www.nuget.org/packages/Xamarin.Essentials"),
			LoadedPlugin(typeof(XamarinBackgroundKit.Android.BackgroundKit), "https://www.nuget.org/packages/Xamarin.Forms.BackgroundKit")
		};

		/// <summary>
		/// Name and version are read from the assembly that defines the given type, so they reflect
		/// the binaries actually loaded.
		/// </summary>
		static AppPlugin LoadedPlugin(Type type, string url) {
			var assembly = type.Assembly.GetName();
			return new AppPlugin { PluginName = assembly.Name, PluginVersion = assembly.Version.ToString(), PluginUrl = url };
		}

		/// <summary>
		/// Opens the link; with broadcast, the same intent also goes to the other apps as a broadcast.
		/// </summary>
		public void OpenAndBroadcastPluginMessages(string link, bool broadcast) {
			Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(link));
			activity.StartActivity(intent);
			if (broadcast)
				activity.SendBroadcast(intent);
		}

		public void ShowToast(string content, int time) {
			// A time below 2 gives a short toast, and anything else gives a long one: 1 shows
			// Short, while 2 or 5 show Long.
			Android.Widget.Toast toast = Android.Widget.Toast.MakeText(activity.ApplicationContext, content, time < 2 ? Android.Widget.ToastLength.Short : Android.Widget.ToastLength.Long);
			toast.Show();
		}
	}
}
