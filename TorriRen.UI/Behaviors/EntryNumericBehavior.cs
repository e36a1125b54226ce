/*
 * Restricts an Entry to numeric input by parsing every text change as an integer, or as a decimal
 * when AllowFloatingPoint is set, and reverting any text that fails to parse or exceeds MaxValue.
 * When the binding context changes or focus leaves, a decimal that parses is rewritten through
 * ToHumanizedString.
 */
using TorriRen.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorriRen.UI.Behaviors
{
    [Preserve(AllMembers = true)]
    public class EntryNumericBehavior : Behavior<Entry>
    {
        public int MaxValue { get; set; } = int.MaxValue;

        public bool AllowFloatingPoint { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.BindingContextChanged += OnBindingContextChanged;
            entry.Unfocused += OnUnfocused;
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.BindingContextChanged -= OnBindingContextChanged;
            entry.Unfocused -= OnUnfocused;
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            SetNumericFormat((Entry)sender);
        }

        void OnUnfocused(object sender, FocusEventArgs e)
        {
            SetNumericFormat(((Entry)sender));
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty or whitespace text is always accepted, so the field can be cleared.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                return;
            }

            if (AllowFloatingPoint)
            {
                // A lone decimal separator is accepted as the start of a number, provided
                // decimalValue still passes the MaxValue check.
                if ((DecimalExtensions.TryParse(e.NewTextValue, out var decimalValue) || DecimalExtensions.IsDecimalSeparator(e.NewTextValue)) &&
                    decimalValue <= MaxValue)
                {
                    return;
                }
            }
            else
            {
                // With MaxValue 100 and text going from "10" to "101", the parse gives 101 > 100,
                // so the entry falls back to "10"; "1a" fails to parse and is reverted the same
                // way.
                if (int.TryParse(e.NewTextValue, out var intValue) && intValue <= MaxValue)
                {
                    return;
                }
            }

            ((Entry)sender).Text = e.OldTextValue;
        }

        void SetNumericFormat(Entry entry)
        {
            // Integer mode leaves the text as typed; only decimals that parse are reformatted.
            if (AllowFloatingPoint && DecimalExtensions.TryParse(entry.Text, out var decimalValue))
            {
                entry.Text = decimalValue.ToHumanizedString();
            }
        }
    }
}
