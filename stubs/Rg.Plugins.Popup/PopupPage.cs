// Stand-in for Rg.Plugins.Popup (not served here): the popup page and the animation settings its XAML sets.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
		public static readonly BindableProperty HasSystemPaddingProperty =
			BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

		public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
			BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

		/// <summary>
		/// Null by default and never played here, unlike Rg.Plugins.Popup, whose default animation
		/// is a ScaleAnimation.
		/// </summary>
		public static readonly BindableProperty AnimationProperty =
			BindableProperty.Create(nameof(Animation), typeof(ScaleAnimation), typeof(PopupPage), null);

		public PopupPage()
		{
			BackgroundColor = Color.FromHex("#80000000");
		}

		public bool HasSystemPadding
		{
			get => (bool)GetValue(HasSystemPaddingProperty);
			set => SetValue(HasSystemPaddingProperty, value);
		}

		public bool CloseWhenBackgroundIsClicked
		{
			get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
			set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
		}

		public ScaleAnimation Animation
		{
			get => (ScaleAnimation)GetValue(AnimationProperty);
			set => SetValue(AnimationProperty, value);
		}
	}
}

namespace Rg.Plugins.Popup.Enums
{
	public enum MoveAnimationOptions { Center }
}

namespace Rg.Plugins.Popup.Animations
{
	public class ScaleAnimation
	{
		public MoveAnimationOptions PositionIn { get; set; }
		public MoveAnimationOptions PositionOut { get; set; }
		public double ScaleIn { get; set; }
		public double ScaleOut { get; set; }
		public uint DurationIn { get; set; }
		public uint DurationOut { get; set; }
		public Easing EasingIn { get; set; }
		public Easing EasingOut { get; set; }
		public bool HasBackgroundAnimation { get; set; }
	}
}
