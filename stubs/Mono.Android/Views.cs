// Stand-in for Mono.Android (not served here): View and ViewGroup with context, enabled state, parent, posting and layout.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;

namespace Android.Views
{
    public interface IViewParent
    {
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool Enabled { get; set; } = true;

        public IViewParent Parent { get; internal set; }

        /// <summary>Posts to the current SynchronizationContext (the phone's main thread), or runs inline when there is none.</summary>
        public bool Post(Action action)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }

            return true;
        }

        /// <summary>
        /// Bounds are not stored and changed is always true. The platform instead records the frame
        /// and reports whether it moved.
        /// </summary>
        public void Layout(int l, int t, int r, int b) => OnLayout(true, l, t, r, b);

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        public IReadOnlyList<View> Children => _children;

        public void AddView(View child)
        {
            // A child that already has a parent is not rejected, unlike on the platform, which
            // throws. Such a child stays in its old parent's list as well.
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                child.Parent = null;
            }
        }

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);
    }
}

namespace Android.Widget
{
    using Android.Views;

    /// <summary>Lays every child out over its whole area.</summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var child in Children)
            {
                child.Layout(0, 0, r - l, b - t);
            }
        }
    }

    public class ListView : View
    {
        public ListView(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : View
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                {
                    return;
                }

                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
            }
        }

        public Android.Content.Res.ColorStateList ButtonTintList { get; set; }

        /// <summary>What a tap on the box does.</summary>
        public void Toggle() => Checked = !Checked;

        public class CheckedChangeEventArgs : EventArgs
        {
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }
}
