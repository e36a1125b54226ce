/*
 * Gives a toolbar item a bindable IsVisible that defaults to true. Changing it adds the item to
 * its parent page's ToolbarItems or removes it from them, so hiding takes the item out of the
 * toolbar.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TorriRen.UI.Views
{
    [Preserve(AllMembers = true)]
    public class ExtendedToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ExtendedToolbarItem),
                true, propertyChanged: OnIsVisibleChanged, defaultBindingMode: BindingMode.OneWay);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public ContentPage ParentPage => Parent as ContentPage;

        private static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var item = bindable as ExtendedToolbarItem;
            bool newVisible = (bool)newvalue;

            // A change made while the item has no ContentPage parent is dropped, and this code
            // does not replay it later.
            if (item.ParentPage == null) { return; }

            var items = item.ParentPage.ToolbarItems;
            // The list edit is posted to the main thread, so a change raised from another thread
            // does not touch the toolbar off the UI thread. The Contains checks make repeated true
            // or false values harmless.
            Device.BeginInvokeOnMainThread(() => {
                if (newVisible && !items.Contains(item))
                {
                    items.Add(item);
                }else if(!newVisible && items.Contains(item))
                {
                    items.Remove(item);
                }
            });
        }
    }
}
