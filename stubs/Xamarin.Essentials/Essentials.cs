// Stand-in for Xamarin.Essentials on Android: the launcher hands a URI to the activity that
// Platform.Init was given, as Android's VIEW intent.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
	public static class Platform
	{
		internal static Activity CurrentActivity { get; private set; }

		public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

		// Essentials asks for no permission of its own here, so no request waits for this answer.
		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
	}

	public static class Launcher
	{
		public static Task OpenAsync(Uri uri)
		{
			var activity = Platform.CurrentActivity ?? throw new InvalidOperationException("Platform.Init was not called");
			activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri)));
			return Task.CompletedTask;
		}
	}
}
