// Stand-in for the Rg.Plugins.Popup plugin: popup pages on one stack over the app's page. The
// animation is kept as set, and not played, as nothing is drawn here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
	public static class Popup
	{
		// A new start of the app has no popup open.
		public static void Init(Activity activity, Bundle bundle) => PopupNavigation.Clear();

		/// <summary>
		/// Gives the back press to the top popup; unless it handles the press itself, it closes.
		/// True when a popup took the press; false with none open, after the activity's own
		/// handler (<paramref name="backPressedHandler"/>) has run.
		/// </summary>
		public static bool SendBackPressed(Action backPressedHandler = null)
		{
			var top = PopupNavigation.PopupStack.LastOrDefault();
			if (top == null)
			{
				backPressedHandler?.Invoke();
				return false;
			}
			if (!top.SendBackButtonPressed())
				PopupNavigation.Pop(top);
			return true;
		}
	}
}

namespace Rg.Plugins.Popup.Enums
{
	public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Animations
{
	public class ScaleAnimation
	{
		public Enums.MoveAnimationOptions PositionIn { get; set; }
		public Enums.MoveAnimationOptions PositionOut { get; set; }
		public double ScaleIn { get; set; }
		public double ScaleOut { get; set; }
		public uint DurationIn { get; set; }
		public uint DurationOut { get; set; }
		public Easing EasingIn { get; set; }
		public Easing EasingOut { get; set; }
		public bool HasBackgroundAnimation { get; set; }
	}
}

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
		public ScaleAnimation Animation { get; set; }
		public bool HasSystemPadding { get; set; }
	}
}

namespace Rg.Plugins.Popup.Services
{
	public static class PopupNavigation
	{
		static readonly List<PopupPage> stack = new List<PopupPage>();

		public static IReadOnlyList<PopupPage> PopupStack => stack;

		internal static void Push(PopupPage page)
		{
			stack.Add(page);
			page.SendAppearing();
		}

		internal static void Pop(PopupPage page)
		{
			stack.Remove(page);
			page.SendDisappearing();
		}

		internal static void Clear() => stack.Clear();
	}
}

namespace Rg.Plugins.Popup.Extensions
{
	public static class NavigationExtension
	{
		public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
		{
			PopupNavigation.Push(page);
			return Task.CompletedTask;
		}

		public static Task PopAllPopupAsync(this INavigation sender, bool animate = true)
		{
			while (PopupNavigation.PopupStack.Count > 0)
				PopupNavigation.Pop(PopupNavigation.PopupStack[PopupNavigation.PopupStack.Count - 1]);
			return Task.CompletedTask;
		}
	}
}
