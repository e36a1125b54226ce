// Stands in for the phone: launches the Android head from its manifest attributes and turns typed lines from standard input into touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Widget;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using ListView = Xamarin.Forms.ListView;

namespace Phone
{
	static class Program
	{
		static Display s_display;
		static Screen s_screen;

		static int Main()
		{
			Console.OutputEncoding = Encoding.UTF8;
			var main = new MainThread();
			Activity activity = null;
			MainThread.Run(() => activity = Launch(Assembly.Load("TorriRen.Droid")));
			if (activity == null)
				return 1;
			s_display = new Display(activity);
			s_screen = new Screen(s_display);
			main.Settle(s_display.Update);
			s_screen.Print();
			string line;
			while ((line = Console.ReadLine()?.Trim()) != null)
			{
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				Console.WriteLine("> " + line);
				if (line == "quit")
					break;
				MainThread.Run(() => Touch(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
				main.Settle(s_display.Update);
				if (activity.IsFinishing)
				{
					MainThread.Run(() => { activity.PerformPause(); activity.PerformStop(); activity.PerformDestroy(); });
					Console.WriteLine("(the app has closed)");
					return 0;
				}
				s_screen.Print();
			}
			return 0;
		}

		/// <summary>As Android does from the manifest: the [Application] class made through its (handle, ownership) constructor and created, then the launcher activity created, started and resumed.</summary>
		static Activity Launch(Assembly head)
		{
			var types = head.GetTypes();
			var applicationType = types.Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
			var constructor = applicationType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
			((Android.App.Application)constructor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })).OnCreate();
			var activity = (Activity)Activator.CreateInstance(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
			activity.PerformCreate(null);
			activity.PerformStart();
			activity.PerformResume();
			return activity;
		}

		static UserDialogsImplementation Dialogs => UserDialogs.Instance as UserDialogsImplementation;

		static void Say(string text) => Console.WriteLine("? " + text);

		static bool Same(string key, string target) => key != null && string.Equals(key.Trim(), target, StringComparison.OrdinalIgnoreCase);

		static int Number(string[] words) => words.Length > 0 && int.TryParse(words[0], out var n) ? n : 0;

		/// <summary>The visible elements of the page on top, in screen order, list rows included.</summary>
		static List<Element> OnScreen()
		{
			var all = new List<Element>();
			void Walk(Element element)
			{
				if (element is VisualElement visual && !visual.IsVisible)
					return;
				all.Add(element);
				foreach (var child in s_display.Children(element))
					Walk(child);
			}
			var top = s_screen.Top(out _);
			if (top != null)
				Walk(top);
			return all;
		}

		static void Touch(string[] words)
		{
			var args = words.Skip(1).ToArray();
			if (Dialogs?.Dialog != null && words[0] != "pick" && words[0] != "back" && words[0] != "screen")
				Say("a dialog is open: pick one of its buttons or go back");
			else if (words[0] == "type" || words[0] == "done")
				Input(args, words[0] == "done");
			else if (words[0] == "tap")
				Tap(args);
			else if (words[0] == "item")
				Item(Number(args));
			else if (words[0] == "pick" && Dialogs?.Pick(Number(args) - 1) != true)
				Say("no such dialog button");
			else if (words[0] == "menu")
			{
				if (Application.Current.MainPage is FlyoutPage flyout)
					flyout.IsPresented = true;
				else
					Say("this page has no menu");
			}
			else if (words[0] == "back")
				Back();
			else if (words[0] == "tab")
				Tab(Number(args));
			else if (words[0] == "date")
				Date(args);
			else if (words[0] == "marker" || words[0] == "info")
				Marker(words[0] == "info", Number(args));
			else if (words[0] == "polygon")
				Polygon(Number(args));
			else if (words[0] == "drag")
				Drag(args);
			else if (words[0] != "screen" && words[0] != "pick")
				Say("commands: type <entry> <text>, done <entry>, tap <text or name> [n], item <n>, pick <n>, menu, back, tab <n>, date <yyyy-MM-dd>, marker <n>, info <n>, polygon <n>, drag <x> <y>, screen, quit");
		}

		/// <summary>
		/// The entry or search bar named by the leading words (x:Name or placeholder). type: the keyboard
		/// enters the rest as its text, reported as the renderer does; done: its return key.
		/// </summary>
		static void Input(string[] words, bool done)
		{
			var inputs = OnScreen().OfType<InputView>().ToList();
			for (var i = words.Length; i >= 1; i--)
			{
				var target = string.Join(" ", words.Take(i));
				var input = inputs.FirstOrDefault(e => Same(s_display.NameOf(e), target) || Same((e as Entry)?.Placeholder ?? (e as SearchBar)?.Placeholder, target));
				if (input == null)
					continue;
				if (!input.IsEnabled)
					Say("that entry is disabled");
				else if (done && input is SearchBar search)
					((ISearchBarController)search).OnSearchButtonPressed();
				else if (done)
					((IEntryController)input).SendCompleted();
				else
					((IElementController)input).SetValueFromRenderer(input is SearchBar ? SearchBar.TextProperty : Entry.TextProperty, string.Join(" ", words.Skip(i)));
				return;
			}
			Say("no such entry on screen");
		}

		/// <summary>Everything on top that reacts to a tap, with the words that name it.</summary>
		static List<(string[] Keys, Action Tap)> Tappables()
		{
			var found = new List<(string[] Keys, Action Tap)>();
			s_screen.Top(out var bar);
			foreach (var item in Screen.Toolbar(bar))
				found.Add((new[] { item.Text, Screen.Icon(item.IconImageSource) }, ((IMenuItemController)item).Activate));
			foreach (var element in OnScreen())
			{
				var name = s_display.NameOf(element);
				if (element is VisualElement visual && !visual.IsEnabled)
					continue;
				switch (element)
				{
					case Button button:
						found.Add((new[] { button.Text, name }, ((IButtonController)button).SendClicked));
						break;
					case Seldenor.CheckBox.Core.CheckBox box:
						found.Add((new[] { name, "checkbox" }, () =>
						{
							if (s_display.Native(box) is CompoundButton native)
								native.Toggle();
							else
								box.IsToggled = !box.IsToggled;
						}));
						break;
					case Seldenor.FormsKit.ExtendedEntry entry:
						found.Add((new[] { name }, entry.PressButton));
						break;
					case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
						var text = view is Label label ? Screen.Text(Screen.LabelText(label)) : null;
						found.Add((new[] { name, text, Regex.Replace(text ?? "", "<[0-9a-f]{4}>", "") }, () =>
						{
							foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
								tap.SendTapped(view);
						}));
						break;
				}
			}
			return found;
		}

		/// <summary>Taps what the words name (text, x:Name or "checkbox"); a trailing number n picks the n-th of several alike, e.g. a row's icon.</summary>
		static void Tap(string[] words)
		{
			var all = Tappables();
			var target = string.Join(" ", words);
			var matches = all.Where(t => t.Keys.Any(k => Same(k, target))).ToList();
			var index = 1;
			if (matches.Count == 0 && words.Length > 1 && int.TryParse(words[words.Length - 1], out index))
			{
				target = string.Join(" ", words.Take(words.Length - 1));
				matches = all.Where(t => t.Keys.Any(k => Same(k, target))).ToList();
			}
			if (index < 1 || index > matches.Count)
				Say($"nothing to tap called \"{target}\"");
			else
				matches[index - 1].Tap();
		}

		/// <summary>Taps row n of the first list on top, as the native list reports a row click.</summary>
		static void Item(int n)
		{
			var list = OnScreen().OfType<ListView>().FirstOrDefault(l => s_display.Rows(l).Count > 0);
			if (list == null || n < 1 || n > s_display.Rows(list).Count)
				Say("no such row");
			else
				list.NotifyRowTapped(n - 1, s_display.Rows(list)[n - 1]);
		}

		/// <summary>The back key: an open dialog is cancelled, else the top popup closes unless it handles the key, else the open drawer closes, else the activity's back.</summary>
		static void Back()
		{
			var dialog = Dialogs?.Dialog;
			var popups = PopupNavigation.Instance.PopupStack;
			if (dialog != null)
				Dialogs.Pick(dialog.Buttons.ToList().IndexOf(dialog.CancelText));
			else if (popups.Count > 0)
			{
				if (!popups[popups.Count - 1].SendBackButtonPressed())
					PopupNavigation.Instance.RemovePageAsync(popups[popups.Count - 1]);
			}
			else if (Application.Current.MainPage is FlyoutPage flyout && flyout.IsPresented)
				flyout.IsPresented = false;
			else
				s_display.Activity.OnBackPressed();
		}

		static void Tab(int n)
		{
			s_screen.Top(out var bar);
			var tabbed = bar.OfType<TabbedPage>().LastOrDefault();
			if (tabbed == null || n < 1 || n > tabbed.Children.Count)
				Say("no such tab");
			else
				tabbed.CurrentPage = tabbed.Children[n - 1];
		}

		/// <summary>The date dialog's OK on the first date picker on top.</summary>
		static void Date(string[] words)
		{
			var picker = OnScreen().OfType<DatePicker>().FirstOrDefault();
			if (picker == null || words.Length == 0 || !DateTime.TryParseExact(words[0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
				Say("date <yyyy-MM-dd> needs a date picker on screen");
			else
				((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date);
		}

		static GoogleMap MapOnTop => OnScreen().OfType<VisualElement>().Select(s_display.Native).OfType<MapView>().FirstOrDefault()?.Map;

		/// <summary>Taps marker n (or its open info window) on the native map on top.</summary>
		static void Marker(bool infoWindow, int n)
		{
			var map = MapOnTop;
			var markers = map == null ? new List<Marker>() : Screen.Markers(map);
			if (n < 1 || n > markers.Count)
				Say("no such marker");
			else if (!infoWindow)
				map.TapMarker(markers[n - 1]);
			else if (!markers[n - 1].IsInfoWindowShown)
				Say("that marker's info window is not open");
			else
				map.TapInfoWindow(markers[n - 1]);
		}

		/// <summary>Taps polygon n on the native map on top.</summary>
		static void Polygon(int n)
		{
			var map = MapOnTop;
			if (map == null || n < 1 || n > map.Polygons.Count)
				Say("no such polygon");
			else
				map.TapPolygon(map.Polygons[n - 1]);
		}

		/// <summary>Drags the first view on top with a pan gesture (the splitter) by x, y.</summary>
		static void Drag(string[] words)
		{
			var view = OnScreen().OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<PanGestureRecognizer>().Any());
			if (view == null || words.Length < 2
				|| !double.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
				|| !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
			{
				Say("drag <x> <y> needs something draggable on screen");
				return;
			}
			foreach (var pan in view.GestureRecognizers.OfType<PanGestureRecognizer>().ToList())
			{
				pan.SendPanStarted(view, 1);
				pan.SendPan(view, x, y, 1);
				pan.SendPanCompleted(view, 1);
			}
		}
	}
}
