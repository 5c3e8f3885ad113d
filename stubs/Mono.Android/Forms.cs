// Stand-in for Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init gives Forms
// its platform services on the phone's main thread, and FormsAppCompatActivity shows the app's
// pages, passing Appearing and Disappearing down as Android's renderers do. Nothing is drawn.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static void Init(Activity activity, Bundle bundle)
		{
			Device.PlatformServices = new AndroidPlatformServices(activity);
			Device.Info = new PhoneDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
		}

		sealed class AndroidPlatformServices : IPlatformServices
		{
			readonly Activity activity;

			public AndroidPlatformServices(Activity activity) => this.activity = activity;

			public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
			/// <summary>
			/// Always Light in this stub, where Android's platform reports the system's light or
			/// dark setting.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;
			public string RuntimePlatform => Device.Android;

			public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				void Tick()
				{
					if (callback())
						Looper.MainLooper.Post(Tick, interval);
				}
				Looper.MainLooper.Post(Tick, interval);
			}

			public Ticker CreateTicker() => new MainThreadTicker();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			// Android's sizes, in device-independent units.
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
			{
				NamedSize.Micro => 10,
				NamedSize.Small => 14,
				NamedSize.Medium => 17,
				NamedSize.Large => 22,
				NamedSize.Body => 16,
				NamedSize.Caption => 12,
				NamedSize.Header => 96,
				NamedSize.Title => 24,
				NamedSize.Subtitle => 16,
				_ => 14,
			};

			public Color GetNamedColor(string name) => Color.Default;

			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

			/// <summary>
			/// GetStreamAsync and GetUserStoreForApplication throw here, while Android's platform
			/// services download the URI and open the app's isolated storage.
			/// </summary>
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
				throw new NotSupportedException("the phone has no network");

			public IIsolatedStorageFile GetUserStoreForApplication() =>
				throw new NotSupportedException("the phone has no isolated storage");

			public void OpenUriAction(Uri uri) =>
				activity.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

			public void QuitApplication() => activity.Finish();

			// Nothing is drawn, so every view measures as nothing.
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
		}

		/// <summary>Animation frames, every 16 ms on the main thread while an animation runs.</summary>
		sealed class MainThreadTicker : Ticker
		{
			bool enabled;

			protected override void EnableTimer()
			{
				enabled = true;
				Looper.MainLooper.Post(Frame, TimeSpan.FromMilliseconds(16));
			}

			protected override void DisableTimer() => enabled = false;

			void Frame()
			{
				if (!enabled)
					return;
				SendSignals(16);
				if (enabled)
					Looper.MainLooper.Post(Frame, TimeSpan.FromMilliseconds(16));
			}
		}

		sealed class PhoneDeviceInfo : DeviceInfo
		{
			public PhoneDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;

			/// <summary>
			/// The screen is a fixed 1080 by 1920 pixels at scale 3 in portrait here, where Android
			/// reads these values from the device.
			/// </summary>
			public override Size PixelScreenSize => new Size(1080, 1920);
			public override Size ScaledScreenSize => new Size(360, 640);
			public override double ScalingFactor => 3;
		}

		sealed class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : Activity
	{
		Page shown;

		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }

		/// <summary>
		/// OnCreate does nothing here, so TabLayoutResource and ToolbarResource are stored but
		/// never read, while Android's FormsAppCompatActivity inflates those layouts.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState) { }

		/// <summary>Makes the app current, starts it and shows its MainPage, and each page that follows.</summary>
		protected void LoadApplication(Xamarin.Forms.Application application)
		{
			Xamarin.Forms.Application.Current = application;
			application.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == nameof(application.MainPage))
					Show(application.MainPage);
			};
			application.SendStart();
			Show(application.MainPage);
		}

		void Show(Page page)
		{
			var old = shown;
			shown = page;
			if (old != null)
				PassDown(old, p => p.SendDisappearing());
			if (page != null && page == shown)
				PassDown(page, p => p.SendAppearing());
		}

		// Forms passes Appearing and Disappearing from a navigation page to its current page itself;
		// a master-detail page leaves its menu and detail to the renderer.
		static void PassDown(Page page, Action<Page> send)
		{
			send(page);
			if (page is MasterDetailPage masterDetail)
			{
				PassDown(masterDetail.Master, send);
				PassDown(masterDetail.Detail, send);
			}
			else if (page is NavigationPage navigation)
				PassDown(navigation.CurrentPage, send);
		}

		public override void OnBackPressed()
		{
			if (shown == null || !shown.SendBackButtonPressed())
				base.OnBackPressed();
		}
	}
}
