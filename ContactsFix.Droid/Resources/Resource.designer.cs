// The Resource class that Xamarin.Android's build makes from Resources/: the ids are those that
// aapt gave (aapt package -m -M Properties/AndroidManifest.xml -S Resources, with the file names
// lowercased as Xamarin's build does).
namespace ContactsFix.Droid
{
	public partial class Resource
	{
		public partial class Layout
		{
			public const int Tabbar = 0x7f030000;
			public const int Toolbar = 0x7f030001;
		}

		public partial class Mipmap
		{
			public const int icon = 0x7f020000;
		}

		public partial class Style
		{
			public const int MainTheme = 0x7f040000;
		}
	}
}
