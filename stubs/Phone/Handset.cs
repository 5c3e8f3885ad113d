// Stand-in for the phone: it starts the app's launcher activity on the Android stand-in, runs
// its main thread, shows its screen as text and passes typed touches to the views.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using XamarinBackgroundKit.Controls;

namespace Phone
{
	public class Handset
	{
		static readonly TimeSpan Quiet = TimeSpan.FromSeconds(2);
		static readonly TimeSpan Bound = TimeSpan.FromSeconds(30);
		/// <summary>The lines that the phone program takes, as its start hint and the answer to an unknown line name them.</summary>
		public const string Lines = "tap TEXT, toggle TEXT, menu, back, allow, deny, launch, quit";

		readonly StringBuilder output = new StringBuilder();
		Activity activity;

		/// <summary>A new phone with the address book of <paramref name="contactsJson"/> and no permission granted.</summary>
		public Handset(string contactsJson)
		{
			ContactsProvider.Load(contactsJson);
			PhoneLink.GrantedPermissions.Clear();
			PhoneLink.ActivityStarted = intent => output.AppendLine("opened: " + Describe(intent));
			PhoneLink.BroadcastSent = intent => output.AppendLine("broadcast: " + Describe(intent));
			PhoneLink.ToastShown = text => output.AppendLine("toast: " + text);
			PhoneLink.Closed = closed => Closed |= closed == activity;
		}

		public bool Closed { get; private set; } = true;

		/// <summary>Starts the activity that the head marks MainLauncher, as the launcher does, and shows the screen.</summary>
		public string Launch()
		{
			var launcher = Assembly.Load("ContactsFixDroid").GetTypes()
				.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Looper.PrepareMainLooper();
			PhoneLink.Reset();
			Closed = false;
			return Run(() =>
			{
				activity = (Activity)Activator.CreateInstance(launcher);
				launcher.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(activity, new object[] { new Bundle() });
			});
		}

		/// <summary>Takes one typed line and answers with what happened and the screen.</summary>
		public string Send(string line)
		{
			var space = line.IndexOf(' ');
			var command = space < 0 ? line : line.Substring(0, space);
			var text = space < 0 ? "" : line.Substring(space + 1).Trim();
			if (command == "launch")
				return Closed ? Launch() : "the app is already running\n";
			if (Closed)
				return "the app is closed\n";
			switch (command)
			{
				case "tap" when text.Length > 0:
					var target = FindTouchable(text);
					return target == null ? $"nothing to tap shows \"{text}\"\n" : Run(target);
				case "toggle" when text.Length > 0:
					var cell = Find<SwitchCell>(Screen(), c => c.Text, text);
					return cell == null ? $"no switch shows \"{text}\"\n" : Run(() => cell.On = !cell.On);
				case "menu":
					var menu = MenuPage();
					return menu == null ? "this page has no menu\n" : Run(() => menu.IsPresented = !menu.IsPresented);
				case "back":
					// An open side menu takes the press before the activity, as Android's drawer does.
					var shownMenu = MenuPage();
					return Run(PopupNavigation.PopupStack.Count == 0 && shownMenu?.IsPresented == true ? () => shownMenu.IsPresented = false : activity.OnBackPressed);
				case "allow":
				case "deny":
					return PhoneLink.PermissionDialog == null ? "no dialog is showing\n" : Run(() => PhoneLink.AnswerPermissionDialog(command == "allow"));
				default:
					return $"unknown line \"{line}\": {Lines}\n";
			}
		}

		/// <summary>Runs <paramref name="action"/> on the main thread, lets the app settle and answers with what happened and the screen.</summary>
		public string Run(Action action)
		{
			output.Clear();
			Looper.MainLooper.Post(action);
			Looper.MainLooper.RunUntilSettled(Quiet, Bound, e =>
			{
				output.AppendLine("the app crashed: " + e);
				Closed = true;
			});
			if (PhoneLink.PermissionDialog != null)
				output.AppendLine("dialog: allow ContactsFix to " + string.Join(", ", PhoneLink.PermissionDialog) + "? (allow / deny)");
			if (Closed)
				output.AppendLine("the app closed");
			else
				output.Append(ShowScreen());
			return output.ToString();
		}

		static string Describe(Intent intent)
		{
			var text = intent.Action + " " + intent.Data;
			const string lookup = ContactsContract.Authority + "contacts/lookup/";
			var data = intent.Data?.ToString() ?? "";
			if (intent.Action == Intent.ActionEdit && data.StartsWith(lookup))
			{
				// The editor opens the contact that the lookup URI names: lookup key, then id.
				var parts = data.Substring(lookup.Length).Split('/');
				using var cursor = new ContentResolver().Query(ContactsContract.Contacts.ContentUri, null, "_id = ?", new[] { parts[1] }, null);
				text += cursor.MoveToFirst() && cursor.GetString(cursor.GetColumnIndex("lookup")) == parts[0]
					? " (the editor of " + cursor.GetString(cursor.GetColumnIndex("display_name")) + ")"
					: " (no such contact)";
			}
			return text;
		}

		static MasterDetailPage MenuPage() =>
			ShownPages(Xamarin.Forms.Application.Current.MainPage).OfType<MasterDetailPage>().FirstOrDefault();

		/// <summary>The pages on the screen under the popups: the app's page and the pages it shows, with the open menu.</summary>
		static IEnumerable<Page> ShownPages(Page page)
		{
			if (page == null)
				yield break;
			yield return page;
			var inner = page is MasterDetailPage masterDetail
				? (masterDetail.IsPresented ? new[] { masterDetail.Master, masterDetail.Detail } : new[] { masterDetail.Detail })
				: page is NavigationPage navigation ? new[] { navigation.CurrentPage } : new Page[0];
			foreach (var shown in inner.SelectMany(ShownPages))
				yield return shown;
		}

		/// <summary>What can be seen and touched: the top popup, or without one the page.</summary>
		static Element Screen() =>
			(Element)PopupNavigation.PopupStack.LastOrDefault() ?? Xamarin.Forms.Application.Current.MainPage;

		string ShowScreen()
		{
			var screen = new StringBuilder("----------\n");
			foreach (var page in ShownPages(Xamarin.Forms.Application.Current.MainPage))
			{
				if (page is MasterDetailPage masterDetail && masterDetail.IsPresented)
					screen.AppendLine("[menu open]");
				if (page is NavigationPage navigation && !string.IsNullOrEmpty(navigation.CurrentPage?.Title))
					screen.AppendLine("== " + navigation.CurrentPage.Title + " ==");
				if (page is ContentPage content)
					Draw(content, screen, "");
			}
			foreach (var popup in PopupNavigation.PopupStack)
			{
				screen.AppendLine("---- popup ----");
				Draw(popup, screen, "");
			}
			return screen.Append("----------\n").ToString();
		}

		static void Draw(Element element, StringBuilder screen, string indent)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return;
			switch (element)
			{
				case Label label when !string.IsNullOrWhiteSpace(label.Text):
					screen.Append(indent).AppendLine(label.GestureRecognizers.Any() ? "<" + label.Text + ">" : label.Text);
					return;
				case Image image when image.Source != null:
					screen.Append(indent).AppendLine("[image]");
					return;
				case Button button:
					screen.Append(indent).AppendLine("[ " + button.Text + " ]");
					return;
				case SwitchCell switchCell:
					screen.Append(indent).AppendLine(switchCell.Text + (switchCell.On ? "  (on)" : "  (off)"));
					return;
				case TextCell textCell:
					screen.Append(indent).AppendLine(textCell.Text);
					return;
				case ListView list:
					foreach (var row in Children(list))
						screen.Append(indent).AppendLine("* " + string.Join(" | ", Visible(row).OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrWhiteSpace(t))));
					return;
				case MaterialContentView card:
					screen.Append(indent).AppendLine("{card}");
					foreach (var child in Children(card))
						Draw(child, screen, indent + "  ");
					return;
			}
			foreach (var child in Children(element))
				Draw(child, screen, indent);
		}

		static IEnumerable<Element> Children(Element element) => element switch
		{
			Page page when !(page is ContentPage) => Enumerable.Empty<Element>(),
			ListView list => ((ITemplatedItemsView<Cell>)list).TemplatedItems,
			TableView table => table.Root.SelectMany(section => section),
			ViewCell viewCell => new[] { viewCell.View },
			_ => ((IElementController)element).LogicalChildren,
		};

		static IEnumerable<Element> Visible(Element element)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				yield break;
			yield return element;
			foreach (var child in Children(element).SelectMany(Visible))
				yield return child;
		}

		/// <summary>The element of type <typeparamref name="T"/> that shows <paramref name="text"/>, else the only one whose text holds it.</summary>
		static T Find<T>(Element screen, Func<T, string> textOf, string text) where T : Element
		{
			var candidates = ShownElements(screen).OfType<T>().Where(e => textOf(e) != null).ToList();
			var exact = candidates.FirstOrDefault(e => textOf(e).Trim() == text);
			if (exact != null)
				return exact;
			var partial = candidates.Where(e => textOf(e).Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
			return partial.Count == 1 ? partial[0] : null;
		}

		static IEnumerable<Element> ShownElements(Element screen) =>
			screen is Page page && !(screen is Rg.Plugins.Popup.Pages.PopupPage)
				? ShownPages(page).OfType<ContentPage>().SelectMany(Visible)
				: Visible(screen);

		static Action FindTouchable(string text)
		{
			var screen = Screen();
			var button = Find<Button>(screen, b => b.Text, text);
			if (button != null)
				return ((IButtonController)button).SendClicked;
			var label = Find<Label>(screen, l => l.Text, text);
			var tap = label?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
			if (tap != null)
				return () => tap.SendTapped(label);
			for (Element e = label; e != null; e = e.Parent)
				if (e is MaterialContentView card)
					return card.SendClicked;
			return null;
		}
	}
}
