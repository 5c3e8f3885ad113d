// Stand-in for the Plugin.Multilingual plugin: the culture that the app reads its texts in.
using System.Globalization;

namespace Plugin.Multilingual
{
	public interface IMultilingual
	{
		CultureInfo CurrentCultureInfo { get; set; }
	}

	public static class CrossMultilingual
	{
		public static IMultilingual Current { get; } = new Multilingual();

		sealed class Multilingual : IMultilingual
		{
			// Starts as the device's language.
			public CultureInfo CurrentCultureInfo { get; set; } = CultureInfo.CurrentUICulture;
		}
	}
}
