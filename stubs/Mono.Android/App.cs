// Stand-in for Android's activity, application and context (Mono.Android), written for the
// phone program in stubs/Phone: what an activity starts, sends or shows goes to PhoneLink.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Application : Context
	{
		internal Application(PackageManager packageManager) : base(packageManager) { }

		public override Context ApplicationContext => this;
	}

	public class Activity : Context
	{
		public Activity() : base(new PackageManager())
		{
			// Here each activity reads its package details from the AndroidManifest.xml embedded
			// in its assembly and makes its own Application; on Android the system supplies both,
			// with one Application per process.
			PackageManager.ReadManifest(GetType().Assembly);
			Application = new Application(PackageManager);
		}

		public Application Application { get; }

		public override Context ApplicationContext => Application;

		protected virtual void OnCreate(Bundle savedInstanceState) { }

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

		public virtual void OnBackPressed() => Finish();

		/// <summary>
		/// Here Finish only reports to PhoneLink.Closed; on Android it also leads to the pause,
		/// stop and destroy callbacks.
		/// </summary>
		public void Finish() => PhoneLink.Closed?.Invoke(this);
	}
}

namespace Android.Content
{
	public abstract class Context
	{
		protected Context(PackageManager packageManager) => PackageManager = packageManager;

		public abstract Context ApplicationContext { get; }
		public PackageManager PackageManager { get; }
		public string PackageName => PackageManager.PackageName;
		public ContentResolver ContentResolver { get; } = new ContentResolver();

		public void StartActivity(Intent intent) => PhoneLink.ActivityStarted?.Invoke(intent);

		public void SendBroadcast(Intent intent) => PhoneLink.BroadcastSent?.Invoke(intent);
	}

	public class Intent
	{
		public const string ActionEdit = "android.intent.action.EDIT";
		public const string ActionView = "android.intent.action.VIEW";

		public Intent(string action) => Action = action;

		public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;

		public string Action { get; }
		public Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }

		public Intent SetDataAndType(Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }

	[Flags]
	public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

	public class PackageInfo
	{
		public string VersionName { get; internal set; }
	}

	/// <summary>Reads the package name, version and permissions from the head's AndroidManifest.xml.</summary>
	public class PackageManager
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		readonly PackageInfo info = new PackageInfo();

		internal string PackageName { get; private set; }
		internal HashSet<string> DeclaredPermissions { get; } = new HashSet<string>();

		internal void ReadManifest(Assembly app)
		{
			using var stream = app.GetManifestResourceStream("AndroidManifest.xml")
				?? throw new FileNotFoundException("AndroidManifest.xml is not embedded in " + app.GetName().Name);
			var manifest = XDocument.Load(stream).Root;
			PackageName = (string)manifest.Attribute("package");
			info.VersionName = (string)manifest.Attribute(AndroidNs + "versionName");
			foreach (var p in manifest.Elements("uses-permission"))
				DeclaredPermissions.Add((string)p.Attribute(AndroidNs + "name"));
		}

		/// <summary>
		/// The flags are ignored here and an unknown name throws ArgumentException, where Android
		/// throws PackageManager.NameNotFoundException.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			if (packageName != PackageName)
				throw new ArgumentException("no package " + packageName);
			return info;
		}
	}
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }
}
