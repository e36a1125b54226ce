/*
 * Connects a cross-platform CheckBox element to a native Android CheckBox and keeps the two in
 * step. OnElementChanged creates the native control and subscribes to its CheckedChange, then
 * copies IsToggled and FillColor onto it. After that, OnElementPropertyChanged pushes IsToggled
 * and IsEnabled changes down to the control, and CheckBox_CheckedChange pushes user taps back up
 * into IsToggled. Dispose removes the handler that OnElementChanged added.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using Seldenor.CheckBox.Core;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ColorStateList = Android.Content.Res.ColorStateList;

[assembly: ExportRenderer(typeof(Seldenor.CheckBox.Core.CheckBox), typeof(Seldenor.CheckBox.Android.CheckBoxRenderer))]

namespace Seldenor.CheckBox.Android
{
    using CheckBox = Seldenor.CheckBox.Core.CheckBox;

    public class CheckBoxRenderer : ViewRenderer<CheckBox, global::Android.Widget.CheckBox>
    {
        public CheckBoxRenderer(Context context)
            : base(context)
        {
        }

        public static void Init()
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Control != null)
                {
                    Control.CheckedChange -= CheckBox_CheckedChange;
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CheckBox> e)
        {
            // The Control == null check means the native control is created only once, so a later
            // element reuses the same control and the same subscription.
            if (e.NewElement != null && Control == null)
            {
                var checkBox = new global::Android.Widget.CheckBox(Context);
                checkBox.CheckedChange += CheckBox_CheckedChange;
                SetNativeControl(checkBox);
            }

            // These calls also run when NewElement is null, and both helpers then return early.
            ResetControlState();
            ResetControlColors();

            base.OnElementChanged(e);
        }


        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == CheckBox.IsToggledProperty.PropertyName)
            {
                if (Element.IsToggled)
                {
                    // Setting Checked raises CheckedChange, which writes IsToggled back, so the
                    // value is only assigned when it actually differs.
                    if (!Control.Checked)
                    {
                        Control.Checked = Element.IsToggled;
                    }
                }
                else
                {
                    if (Control.Checked)
                    {
                        Control.Checked = false;
                    }
                }
            }
            else if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                // The tint is reapplied after the enabled state changes.
                Control.Enabled = Element.IsEnabled;
                ResetControlColors();
            }
            else
            {
                // Any other property is left to the base renderer.
                base.OnElementPropertyChanged(sender, e);
            }
        }

        private void CheckBox_CheckedChange(object sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // This assignment raises OnElementPropertyChanged, which finds Control.Checked already
            // matching and does nothing, so the round trip ends there.
            Element.IsToggled = Control.Checked;
        }

        private void ResetControlState()
        {
            var checkBox = Control;
            var element = Element;

            if (checkBox == null || element == null)
            {
                return;
            }

            checkBox.Checked = element.IsToggled;
        }

        private void ResetControlColors()
        {
            var checkBox = Control;
            var element = Element;

            if (checkBox == null || element == null)
            {
                return;
            }

            var tintColor = element.FillColor.ToAndroid();
            // The first row matches any state without checked and the second matches checked, and
            // both map to FillColor, so the box has the same tint whether it is ticked or not.
            var tintList = new ColorStateList(
                new int[][]
                {
                    new int[] { -global::Android.Resource.Attribute.StateChecked },
                    new int[] { global::Android.Resource.Attribute.StateChecked }
                },
                new int[]
                {
                    (int)tintColor,
                    (int)tintColor
                });

            // Below API 21 (Lollipop) the native ButtonTintList property is unavailable, so the
            // AndroidX compat helper applies the tint instead.
            if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                CompoundButtonCompat.SetButtonTintList(checkBox, tintList);
            }
            else
            {
                checkBox.ButtonTintList = tintList;
            }
        }
    }
}
