// Stand-in for Xamarin.Forms.Platform.Android (not served here): the renderer bases, the renderer registry lookup and ExportRenderer.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using AndroidX.SwipeRefreshLayout.Widget;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;
using AListView = Android.Widget.ListView;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            int Byte(double value) => (int)Math.Round(Math.Clamp(value, 0, 1) * 255);
            return new AColor(Byte(self.R), Byte(self.G), Byte(self.B), Byte(self.A));
        }
    }

    /// <summary>Creates the renderers registered with [assembly: ExportRenderer] for elements, as the platform does for what is on screen.</summary>
    public class Platform
    {
        /// <summary>The element's renderer; setting it raises the element's PropertyChanged("Renderer"), which pages wait for.</summary>
        public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        /// <summary>
        /// Puts the element on the platform (so Forms measures and lays it out) and attaches the
        /// renderer registered for its type or nearest base type; null when none is registered.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            element.IsPlatformEnabled = true;
            // Gives null here when nothing is registered, whereas Xamarin.Forms falls back to a
            // default renderer.
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
            if (renderer != null)
            {
                SetRenderer(element, renderer);
                renderer.SetElement(element);
            }

            return renderer;
        }

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>Follows the element: its property changes reach OnElementPropertyChanged and its bounds reach OnLayout.</summary>
        void SetElement(TElement element)
        {
            var oldElement = Element;
            Unsubscribe();
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += HandlePropertyChanged;
                element.BatchCommitted += HandleBatchCommitted;
            }

            // Only OnElementChanged is called here; Xamarin.Forms also raises an ElementChanged
            // event and creates renderers for the element's children.
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
            UpdateLayout();
        }

        /// <summary>Lays this view out at the element's bounds, in pixels.</summary>
        void UpdateLayout()
        {
            if (Element == null || Element.Width < 0 || Element.Height < 0)
            {
                return;
            }

            var bounds = Element.Bounds;

            float density = Context.Resources.DisplayMetrics.Density;
            Layout((int)(bounds.X * density), (int)(bounds.Y * density), (int)(bounds.Right * density), (int)(bounds.Bottom * density));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                Enabled = Element.IsEnabled;
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Unsubscribe();
                if (Element != null && Platform.GetRenderer(Element) == this)
                {
                    Platform.SetRenderer(Element, null);
                }
            }

            base.Dispose(disposing);
        }

        private void Unsubscribe()
        {
            if (Element != null)
            {
                Element.PropertyChanged -= HandlePropertyChanged;
                Element.BatchCommitted -= HandleBatchCommitted;
            }
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        private void HandleBatchCommitted(object sender, EventArg<VisualElement> e) => UpdateLayout();
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        private AView _container;

        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control) => SetNativeControl(control, control);

        /// <summary>The container (the control itself, or a wrapper around it) becomes this renderer's child.</summary>
        internal void SetNativeControl(TNativeView control, AView container)
        {
            if (_container != null)
            {
                RemoveView(_container);
            }

            Control = control;
            _container = container;
            AddView(container);
            if (Element != null)
            {
                control.Enabled = Element.IsEnabled;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                Control.Enabled = Element.IsEnabled;
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // Lays the container out without measuring it first, whereas Xamarin.Forms measures it
            // at exactly this size before laying it out.
            _container?.Layout(0, 0, r - l, b - t);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Control?.Dispose();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>The native list sits in a SwipeRefreshLayout whose spinner follows IsRefreshing.</summary>
    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        private SwipeRefreshLayout _refresh;

        public ListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                // The list gets no adapter and the refresh layout no listener here, so no rows
                // show and a pull does not reach the ListView; Xamarin.Forms fills rows from
                // ItemsSource and sends pulls to the element.
                var list = new AListView(Context);
                _refresh = new SwipeRefreshLayout(Context);
                _refresh.AddView(list);
                SetNativeControl(list, _refresh);
            }

            if (e.NewElement != null)
            {
                _refresh.Refreshing = e.NewElement.IsRefreshing;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ListView.IsRefreshingProperty.PropertyName)
            {
                _refresh.Refreshing = Element.IsRefreshing;
            }
        }
    }
}
