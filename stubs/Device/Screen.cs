// Stands in for the phone: its screen, printed as text - the page on top with its bar, views, lists, map and chart, then toasts, dialogs and the loading text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Widget;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using ListView = Xamarin.Forms.ListView;

namespace Phone
{
	sealed class Screen
	{
		readonly Display _display;

		public Screen(Display display)
		{
			_display = display;
		}

		static UserDialogsImplementation Dialogs => UserDialogs.Instance as UserDialogsImplementation;

		/// <summary>The page on top (a popup, the open menu, or the page at the end of flyout/navigation/tabs), and the pages whose bar is shown.</summary>
		public Page Top(out List<Page> bar)
		{
			bar = new List<Page>();
			if (_display.Popups.Count > 0)
				return _display.Popups[_display.Popups.Count - 1];
			var page = Application.Current?.MainPage;
			while (page != null)
			{
				bar.Add(page);
				switch (page)
				{
					case FlyoutPage flyout when flyout.IsPresented:
						bar.Clear();
						return flyout.Flyout;
					case FlyoutPage flyout:
						page = flyout.Detail;
						break;
					case NavigationPage navigation:
						page = navigation.CurrentPage;
						break;
					case TabbedPage tabbed when tabbed.CurrentPage != null:
						page = tabbed.CurrentPage;
						break;
					default:
						return page;
				}
			}
			return null;
		}

		public static IEnumerable<ToolbarItem> Toolbar(List<Page> bar) => bar.SelectMany(p => p.ToolbarItems).OrderBy(t => t.Priority);

		public void Print()
		{
			var lines = new List<string>();
			var top = Top(out var bar);
			if (top != null)
			{
				var navigation = bar.OfType<NavigationPage>().LastOrDefault();
				var titled = navigation != null ? bar.ElementAtOrDefault(bar.IndexOf(navigation) + 1) ?? top : top;
				var mark = navigation?.Navigation.NavigationStack.Count > 1 ? " (back)" : bar.Any(p => p is FlyoutPage) ? " (menu)" : "";
				lines.Add(_display.Popups.Contains(top) ? $"== popup{(string.IsNullOrEmpty(top.Title) ? "" : " " + top.Title)} ==" : bar.Count == 0 && top.Parent is FlyoutPage ? "== menu ==" : $"== {titled.Title} =={mark}");
				var tools = Toolbar(bar).Select(t => $"[{Text(t.Text) ?? Icon(t.IconImageSource)}]").ToList();
				if (tools.Count > 0)
					lines.Add("toolbar: " + string.Join(" ", tools));
				var tabbed = bar.OfType<TabbedPage>().LastOrDefault();
				if (tabbed != null)
					lines.Add("tabs: " + string.Join(" ", tabbed.Children.Select((p, i) => $"{i + 1}.{p.Title}{(p == tabbed.CurrentPage ? "*" : "")}")));
				if (bar.Concat(new[] { top }).Any(p => p.IsBusy))
					lines.Add("(busy)");
				View(top, lines, "");
			}
			var dialogs = Dialogs;
			if (dialogs != null)
			{
				lines.AddRange(dialogs.Toasts.Select(t => "toast: " + t));
				dialogs.ClearToasts();
				var dialog = dialogs.Dialog;
				if (dialog != null)
				{
					lines.Add($"dialog: {dialog.Title}");
					if (!string.IsNullOrEmpty(dialog.Message))
						lines.Add("  " + dialog.Message.Replace("\n", "\n  "));
					lines.AddRange(dialog.Buttons.Select((b, i) => $"  {i + 1}. {b}"));
				}
				if (dialogs.LoadingText != null)
					lines.Add("loading: " + dialogs.LoadingText);
			}
			Console.WriteLine(string.Join(Environment.NewLine, lines));
			Console.WriteLine();
		}

		void View(Element element, List<string> lines, string indent)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return;
			var name = _display.NameOf(element);
			var off = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
			switch (element)
			{
				case Label label:
					var text = Text(LabelText(label));
					if (!string.IsNullOrEmpty(text))
						lines.Add(indent + (label.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? $"[{text}]{off}" : text));
					return;
				case Button button:
					lines.Add($"{indent}[{Text(button.Text)}]{off}");
					return;
				case Entry entry:
					lines.Add($"{indent}entry{(name == null ? "" : " " + name)}: {Input(entry.Text, entry.Placeholder, entry.IsPassword)}{off}");
					return;
				case SearchBar search:
					lines.Add($"{indent}search: {Input(search.Text, search.Placeholder, false)}{off}");
					return;
				case DatePicker date:
					lines.Add($"{indent}date{(name == null ? "" : " " + name)}: {date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}{off}");
					return;
				case Seldenor.CheckBox.Core.CheckBox box:
					var ticked = (_display.Native(box) as CompoundButton)?.Checked ?? box.IsToggled;
					lines.Add($"{indent}[{(ticked ? "x" : " ")}] checkbox{off}");
					return;
				case ActivityIndicator spinner:
					if (spinner.IsRunning)
						lines.Add(indent + "(spinner)");
					return;
				case Image image:
					Add(lines, indent, Icon(image.Source));
					return;
				case FFImageLoading.Forms.CachedImage cached:
					Add(lines, indent, Icon(cached.Source));
					return;
				case PlotView plot:
					Chart(plot, lines, indent);
					return;
				case ListView list:
					List(list, lines, indent);
					return;
				case BoxView box:
					if (indent == null && box.Color != Color.Default && box.Color.A > 0)
						lines.Add("#");
					return;
				case TextCell cell:
					Add(lines, indent, Text(cell.Text));
					Add(lines, indent, Text(cell.Detail));
					return;
			}
			if (_display.Native(element as VisualElement) is MapView map)
			{
				Map(map.Map, $"{Number(((View)element).Width)}x{Number(((View)element).Height)}", lines, indent);
				return;
			}
			// A grid row whose views each show one line is shown as one line.
			foreach (var group in _display.Children(element).GroupBy(c => element is Grid ? Grid.GetRow((BindableObject)c) : 0))
			{
				var parts = group.Select(child => { var own = new List<string>(); View(child, own, indent); return own; }).ToList();
				if (element is Grid && parts.All(p => p.Count <= 1) && parts.Count(p => p.Count == 1) > 1)
					lines.Add(indent + string.Join(" | ", parts.SelectMany(p => p).Select(l => l.Substring((indent ?? "").Length))));
				else
					lines.AddRange(parts.SelectMany(p => p));
			}
		}

		void List(ListView list, List<string> lines, string indent)
		{
			var refreshing = _display.Native(list) is Android.Views.View native && native.Parent is AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout swipe ? swipe.Refreshing : list.IsRefreshing;
			lines.Add($"{indent}list{(_display.NameOf(list) is string name ? " " + name : "")}:{(refreshing ? " (refreshing)" : "")}");
			var header = ((IListViewController)list).HeaderElement;
			if (header != null)
				View(header, lines, indent + "  ");
			var rows = _display.Rows(list);
			for (var i = 0; i < rows.Count; i++)
			{
				var row = new List<string>();
				View(rows[i], row, null);
				lines.Add($"{indent}  {i + 1}. {string.Join(" | ", row).Replace("\n", " / ")}");
			}
		}

		/// <summary>What the native map holds: its size on screen, type, camera, markers (info window), polygons and polylines.</summary>
		static void Map(GoogleMap map, string size, List<string> lines, string indent)
		{
			var type = map.MapType == GoogleMap.MapTypeSatellite ? "satellite" : map.MapType == GoogleMap.MapTypeHybrid ? "hybrid" : "normal";
			var camera = map.CameraPosition;
			lines.Add($"{indent}map {size}: {type}, camera {camera.Target} zoom {Number(camera.Zoom)}");
			var markers = Markers(map);
			for (var i = 0; i < markers.Count; i++)
			{
				var m = markers[i];
				var words = new[] { m.Title, m.Snippet, "at" }.Where(s => !string.IsNullOrEmpty(s));
				lines.Add($"{indent}  marker {i + 1}: {string.Join(" / ", words).Replace(" / at", " at")} {m.Position} icon {m.Icon}{(m.IsInfoWindowShown ? " (info window open)" : "")}");
			}
			for (var i = 0; i < map.Polygons.Count; i++)
				lines.Add($"{indent}  polygon {i + 1}: {string.Join(" ", map.Polygons[i].Points)}");
			for (var i = 0; i < map.Polylines.Count; i++)
				lines.Add($"{indent}  polyline {i + 1}: {map.Polylines[i].Points.Count} points, {map.Polylines[i].Points.FirstOrDefault()} to {map.Polylines[i].Points.LastOrDefault()}");
		}

		/// <summary>
		/// The markers in a fixed order (by title, then position), since the map adds cluster and site
		/// markers from separate callbacks; marker n means the n-th of these.
		/// </summary>
		public static IReadOnlyList<Marker> Markers(GoogleMap map) => map.Markers
			.OrderBy(m => m.Title, StringComparer.Ordinal).ThenBy(m => m.Position.Latitude).ThenBy(m => m.Position.Longitude).ToList();

		static void Chart(PlotView plot, List<string> lines, string indent)
		{
			var model = plot.Model;
			if (model == null)
				return;
			var labels = model.Axes.OfType<CategoryAxis>().FirstOrDefault()?.Labels ?? new List<string>();
			foreach (var series in model.Series.OfType<ColumnSeries>())
				lines.Add($"{indent}chart: " + string.Join(", ", series.Items.Select((c, i) => $"{(i < labels.Count ? labels[i] : (i + 1).ToString())} {Number(c.Value)}")));
		}

		public static string LabelText(Label label) => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

		static void Add(List<string> lines, string indent, string text)
		{
			if (!string.IsNullOrEmpty(text))
				lines.Add(indent + text);
		}

		static string Input(string text, string placeholder, bool password) =>
			string.IsNullOrEmpty(text) ? $"({Text(placeholder)})" : password ? new string('*', text.Length) : text;

		static string Number(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

		/// <summary>Text as shown; icon-font glyphs (private use area) are written as their code, e.g. &lt;f05a&gt;.</summary>
		public static string Text(string text) =>
			text == null ? null : string.Concat(text.Select(c => c >= '\ue000' && c <= '\uf8ff' ? $"<{(int)c:x4}>" : c.ToString()));

		/// <summary>An image as shown: a file's name, a glyph, or "img WxH" read from a streamed PNG's header.</summary>
		public static string Icon(ImageSource source)
		{
			switch (source)
			{
				case FileImageSource file:
					return file.File;
				case FontImageSource font:
					return Text(font.Glyph);
				case StreamImageSource stream:
					using (var data = stream.Stream(CancellationToken.None).Result)
					{
						var head = new byte[24];
						if (data == null || data.Read(head, 0, 24) < 24 || head[1] != 'P' || head[2] != 'N' || head[3] != 'G')
							return "img";
						int Int(int at) => head[at] << 24 | head[at + 1] << 16 | head[at + 2] << 8 | head[at + 3];
						return $"img {Int(16)}x{Int(20)}";
					}
				default:
					return null;
			}
		}
	}
}
