/*
 * Keeps a behavior's binding context in step with the element it is attached to, so bindings
 * declared on the behavior resolve against the element's view model. Attaching stores the element,
 * copies any existing context and subscribes to context changes; detaching unsubscribes before
 * clearing AssociatedObject.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorriRen.UI.Behaviors
{
    [Preserve(AllMembers = true)]
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Each change replaces the behavior's context with the element's current one.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
