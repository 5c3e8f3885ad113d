// Stand-in for what Android hands to the phone's system (stubs/Phone): started activities,
// broadcasts, toasts, the permission dialog and its remembered answers, the app closing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.Views
{
	public static class PhoneLink
	{
		public static Action<Intent> ActivityStarted;
		public static Action<Intent> BroadcastSent;
		public static Action<string> ToastShown;
		public static Action<Activity> Closed;
		/// <summary>The permissions that the dialog now asks for; null while no dialog shows.</summary>
		public static string[] PermissionDialog => pending?.Permissions;

		public static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

		static PermissionRequest pending;

		record PermissionRequest(Activity Activity, string[] Permissions, int RequestCode);

		internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
		{
			// A permission that the manifest does not declare is denied without a dialog.
			if (permissions.All(activity.PackageManager.DeclaredPermissions.Contains))
				pending = new PermissionRequest(activity, permissions, requestCode);
			else
				Deliver(new PermissionRequest(activity, permissions, requestCode));
		}

		/// <summary>The user's answer to the permission dialog.</summary>
		public static void AnswerPermissionDialog(bool allow)
		{
			var request = pending ?? throw new InvalidOperationException("no permission dialog is showing");
			pending = null;
			if (allow)
				GrantedPermissions.UnionWith(request.Permissions);
			Deliver(request);
		}

		static void Deliver(PermissionRequest request)
		{
			var results = request.Permissions.Select(p => ContextCompatCheck(request.Activity, p)).ToArray();
			Looper.MainLooper.Post(() => request.Activity.OnRequestPermissionsResult(request.RequestCode, request.Permissions, results));
		}

		internal static Permission ContextCompatCheck(Context context, string permission) =>
			context.PackageManager.DeclaredPermissions.Contains(permission) && GrantedPermissions.Contains(permission)
				? Permission.Granted : Permission.Denied;

		/// <summary>Forgets the dialog of an app that has closed.</summary>
		public static void Reset() => pending = null;
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string ReadContacts = "android.permission.READ_CONTACTS";
		}
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		public static Permission CheckSelfPermission(Context context, string permission) =>
			Android.Views.PhoneLink.ContextCompatCheck(context, permission);
	}
}

namespace Android.Support.V4.App
{
	public static class ActivityCompat
	{
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
			Android.Views.PhoneLink.RequestPermissions(activity, permissions, requestCode);
	}
}

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast
	{
		readonly string text;

		Toast(string text) => this.text = text;

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public void Show() => Android.Views.PhoneLink.ToastShown?.Invoke(text);
	}
}
