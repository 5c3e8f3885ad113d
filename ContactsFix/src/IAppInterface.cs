/*
 * Declares the platform services the shared app calls: app version, permission checks and
 * requests, contact and phone-number loading, contact details and editing, content-URI images,
 * toasts, and plugin messaging.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace ContactsFix
{
    public interface IAppInterface
    {
        string AppVersion { get; }

        bool HasAllPermissions();
        bool HasContactPermission();
        void RequestContactPermission();

        Task<int> LoadContacts();
        Task<int> ReadPhoneNumbers();

        /// <summary>
        /// This is the interface's only settable member, so callers can replace the contact list.
        /// </summary>
        List<Contact> AddressBook { get; set; }

        ImageSource LoadFromContentUri(Uri uri);

        Task<ContactDetail> LoadContactInfo(string id);

        void EditContact(string id, string lookup);

        void ShowToast(string content, int time);

        List<AppPlugin> AppPlugins { get; }

        void OpenAndBroadcastPluginMessages(string link, bool broadcast);
    }
}
