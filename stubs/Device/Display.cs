// Stands in for the phone: the platform's side of showing pages - renderers for what is on screen, layout at the phone's size, rows of lists, Appearing/Disappearing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace Phone
{
	sealed class Display
	{
		public const double Width = 360, Height = 640, FlyoutWidth = 304;

		static readonly Dictionary<Type, FieldInfo[]> s_namedFields = new Dictionary<Type, FieldInfo[]>();
		readonly Dictionary<VisualElement, IVisualElementRenderer> _renderers = new Dictionary<VisualElement, IVisualElementRenderer>();
		readonly Dictionary<ListView, List<Cell>> _rows = new Dictionary<ListView, List<Cell>>();
		readonly Dictionary<Element, string> _names = new Dictionary<Element, string>();
		List<Page> _shown = new List<Page>();

		public Display(Activity activity)
		{
			Activity = activity;
		}

		public Activity Activity { get; }

		public IReadOnlyList<PopupPage> Popups => PopupNavigation.Instance.PopupStack;

		/// <summary>The x:Name of an element, found in the fields of the page or view that names it.</summary>
		public string NameOf(Element element) => element != null && _names.TryGetValue(element, out var name) ? name : null;

		public IReadOnlyList<Cell> Rows(ListView list) => _rows.TryGetValue(list, out var rows) ? rows : (IReadOnlyList<Cell>)Array.Empty<Cell>();

		public object Native(VisualElement element) =>
			element != null && _renderers.TryGetValue(element, out var renderer) && renderer != null
				? renderer.GetType().GetProperty("Control")?.GetValue(renderer)
				: null;

		/// <summary>The element's children in screen order: a Grid's by row and column, a list's header then its rows.</summary>
		public IEnumerable<Element> Children(Element element)
		{
			switch (element)
			{
				case ListView list:
					return new[] { (Element)((IListViewController)list).HeaderElement }.Concat(Rows(list)).Where(e => e != null);
				case ViewCell cell:
					return new Element[] { cell.View }.Where(e => e != null);
				case Grid grid:
					return grid.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
				default:
					return ((IElementController)element).LogicalChildren;
			}
		}

		/// <summary>What the platform does after the main thread's work: renderers, layout, page lifecycle.</summary>
		public void Update()
		{
			var seen = new HashSet<Element>();
			_names.Clear();
			var roots = new List<Page> { Application.Current?.MainPage }.Concat(Popups).Where(p => p != null).ToList();
			foreach (var root in roots)
				Attach(root, seen);
			foreach (var gone in _renderers.Keys.Where(e => !seen.Contains(e)).ToList())
			{
				MainThread.Run(() => _renderers[gone]?.Dispose());
				_renderers.Remove(gone);
			}
			foreach (var gone in _rows.Keys.Where(l => !seen.Contains(l)).ToList())
				_rows.Remove(gone);

			var shown = new List<Page>();
			foreach (var root in roots)
				Show(root, new Rectangle(0, 0, Width, Height), shown);
			foreach (var page in _shown.Where(p => !shown.Contains(p)).Reverse())
				MainThread.Run(page.SendDisappearing);
			foreach (var page in shown.Where(p => !_shown.Contains(p)))
				MainThread.Run(page.SendAppearing);
			_shown = shown;
		}

		/// <summary>Children first, so that no view is platform-enabled (and laid out) before everything inside it is.</summary>
		void Attach(Element element, HashSet<Element> seen)
		{
			if (!seen.Add(element))
				return;
			Name(element);
			if (element is ListView list)
				UpdateRows(list);
			foreach (var child in Children(element).ToList())
				Attach(child, seen);
			if (element is VisualElement visual)
			{
				if (!(element is Page) && !_renderers.ContainsKey(visual))
				{
					IVisualElementRenderer renderer = null;
					MainThread.Run(() => renderer = Platform.CreateRendererWithContext(visual, Activity));
					_renderers[visual] = renderer;
				}
				if (!visual.IsPlatformEnabled)
					visual.IsPlatformEnabled = true;
			}
		}

		/// <summary>One cell per item, made from the item template (or the selector's choice) with the item as BindingContext, kept while the item stays.</summary>
		void UpdateRows(ListView list)
		{
			var old = _rows.TryGetValue(list, out var kept) ? kept : new List<Cell>();
			var rows = new List<Cell>();
			foreach (var item in list.ItemsSource?.Cast<object>().ToList() ?? new List<object>())
			{
				var cell = old.FirstOrDefault(c => Equals(c.BindingContext, item) && !rows.Contains(c));
				if (cell == null)
				{
					var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
					cell = template?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
					cell.BindingContext = item;
					cell.Parent = list;
					var appearing = cell;
					MainThread.Run(() => list.SendCellAppearing(appearing));
				}
				rows.Add(cell);
			}
			foreach (var gone in old.Where(c => !rows.Contains(c)))
				MainThread.Run(() => list.SendCellDisappearing(gone));
			_rows[list] = rows;
		}

		void Name(Element element)
		{
			var type = element.GetType();
			if (!s_namedFields.TryGetValue(type, out var fields))
			{
				var found = new List<FieldInfo>();
				for (var t = type; t != null && !(t.Namespace ?? "").StartsWith("Xamarin.Forms") && !(t.Namespace ?? "").StartsWith("MvvmCross"); t = t.BaseType)
					found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => typeof(Element).IsAssignableFrom(f.FieldType)));
				s_namedFields[type] = fields = found.ToArray();
			}
			foreach (var field in fields)
			{
				if (field.GetValue(element) is Element named)
					_names[named] = field.Name;
			}
		}

		/// <summary>
		/// Lays the page out at its area as the page renderers do (a flyout's menu at the drawer's width)
		/// and lists it with the pages shown inside it: the flyout's menu and detail, the current page
		/// of a navigation or tabbed page.
		/// </summary>
		static void Show(Page page, Rectangle area, List<Page> shown)
		{
			if (page == null)
				return;
			shown.Add(page);
			var own = new Rectangle(0, 0, area.Width, area.Height);
			var menu = new Rectangle(0, 0, FlyoutWidth, area.Height);
			if (page is FlyoutPage flyout && flyout.Flyout != null && flyout.Detail != null)
			{
				var controller = (IFlyoutPageController)flyout;
				if (controller.FlyoutBounds != menu)
					controller.FlyoutBounds = menu;
				if (controller.DetailBounds != own)
					controller.DetailBounds = own;
			}
			MainThread.Run(() => page.Layout(area));
			switch (page)
			{
				case FlyoutPage flyoutPage:
					Show(flyoutPage.Flyout, menu, shown);
					Show(flyoutPage.Detail, own, shown);
					break;
				case NavigationPage navigation:
					Show(navigation.CurrentPage, own, shown);
					break;
				case TabbedPage tabbed:
					Show(tabbed.CurrentPage, own, shown);
					break;
			}
		}
	}
}
