/*
 * Makes a label tappable by attaching one TapGestureRecognizer in the constructor. The tap handler
 * reads the bindable command and parameter at tap time, so bindings set later still apply.
 */
using MvvmCross;
using System.Windows.Input;
using Xamarin.Forms;

namespace TorriRen.UI.Views
{
    /// <summary>
    /// A label that runs TapCommand with TapCommandParameter when tapped while enabled.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedLabel : Label
    {
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(ExtendedLabel), null);

        public static readonly BindableProperty TapCommandParameterProperty =
            BindableProperty.Create(nameof(TapCommandParameter), typeof(object), typeof(ExtendedLabel), null);

        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        public object TapCommandParameter
        {
            get { return GetValue(TapCommandParameterProperty); }
            set { SetValue(TapCommandParameterProperty, value); }
        }

        public ExtendedLabel()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                var command = TapCommand;
                // A disabled label ignores taps. The parameter goes to both CanExecute and
                // Execute, and the command is held in a local so both calls use the same instance.
                if (IsEnabled && command != null && command.CanExecute(TapCommandParameter))
                {
                    command.Execute(TapCommandParameter);
                }
            };
            GestureRecognizers.Add(tap);
        }
    }
}
