/*
 * Connects a view's event to a bindable ICommand. The event is found by name through reflection
 * when the behavior is attached, and the handler is removed again on detach. The command runs with
 * a null parameter, and the event's arguments are discarded.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorriRen.UI.Behaviors
{
    /// <summary>
    /// Runs Command whenever the attached view raises the event named by EventName.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName { get; set; }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);

            // GetRuntimeEvent also finds public events declared on base types. An unknown name
            // throws when the behavior is attached.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'");
            // The (object, object) signature of OnEvent binds to handler types whose arguments are
            // reference types, such as EventHandler and EventHandler<TextChangedEventArgs>.
            _handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent))
                .CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The null check means that detaching a behavior that never attached does nothing.
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            _eventInfo = null;
            _handler = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            var command = Command;
            // CanExecute is asked with the same null parameter that Execute gets.
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
