/*
 * Launcher activity that hosts the Xamarin.Forms app. It builds an AppFunctions bound to itself,
 * initialises the platform libraries and starts App with it, then relays permission results and
 * back presses to the shared code.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Rg.Plugins.Popup;
using Xamarin.Forms;
using Xamarin.Essentials;
using XamarinBackgroundKit.Android;
using Android.Database;
using Android.Provider;
using Android.Net;

namespace ContactsFix.Droid
{
	/// <summary>
	/// Locked to portrait. Screen size and orientation changes are handled in place instead of
	/// recreating the activity.
	/// </summary>
	[Activity(Label = "ContactsFix", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		AppFunctions appFunctions;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Layout resources are set before base.OnCreate so the Forms activity can use them
			// when it builds its views.
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;

			base.OnCreate(savedInstanceState);

			appFunctions = new AppFunctions(this);

			Xamarin.Essentials.Platform.Init(this, savedInstanceState);
			Xamarin.Forms.Forms.Init(this, savedInstanceState);
			BackgroundKit.Init();
			Popup.Init(this, savedInstanceState);
			// Every library is initialised before App is created with the AppFunctions bound to
			// this activity.
			LoadApplication(new App(appFunctions));
		}
	
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			// Runs after Essentials and the base class have seen the result, so the shared app can
			// recheck permissions.
			App.PermissionsChanged();
		}
	
		public override void OnBackPressed() {
			// An open popup gets the back press first; base.OnBackPressed is the fallback when
			// none handles it.
			Popup.SendBackPressed(base.OnBackPressed);
        }
	}
}
