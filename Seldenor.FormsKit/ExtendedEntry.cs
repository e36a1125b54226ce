namespace Seldenor.FormsKit
{
	using Xamarin.Forms;

	/// <summary>
	/// The extra button an <see cref="ExtendedEntry"/> shows at its end.
	/// </summary>
	public enum EntryButton
	{
		None,
		Clear,
		ShowPassword
	}

	/// <summary>
	/// An entry with an underline tinted in <see cref="TintColor"/>, a return key type and an
	/// optional clear / show-password button that the renderer draws and reports through
	/// <see cref="PressButton"/>.
	/// </summary>
	public class ExtendedEntry : Entry
	{
		public static readonly BindableProperty ReturnKeyTypeProperty =
			BindableProperty.Create(nameof(ReturnKeyType), typeof(ReturnType), typeof(ExtendedEntry), ReturnType.Default,
				propertyChanged: (b, o, n) => ((ExtendedEntry)b).ReturnType = (ReturnType)n);

		public static readonly BindableProperty HasUnderlineProperty =
			BindableProperty.Create(nameof(HasUnderline), typeof(bool), typeof(ExtendedEntry), false);

		public static readonly BindableProperty TintColorProperty =
			BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(ExtendedEntry), Color.Default);

		public static readonly BindableProperty ButtonProperty =
			BindableProperty.Create(nameof(Button), typeof(EntryButton), typeof(ExtendedEntry), EntryButton.None);

		public ReturnType ReturnKeyType
		{
			get { return (ReturnType)GetValue(ReturnKeyTypeProperty); }
			set { SetValue(ReturnKeyTypeProperty, value); }
		}

		public bool HasUnderline
		{
			get { return (bool)GetValue(HasUnderlineProperty); }
			set { SetValue(HasUnderlineProperty, value); }
		}

		public Color TintColor
		{
			get { return (Color)GetValue(TintColorProperty); }
			set { SetValue(TintColorProperty, value); }
		}

		public EntryButton Button
		{
			get { return (EntryButton)GetValue(ButtonProperty); }
			set { SetValue(ButtonProperty, value); }
		}

		/// <summary>
		/// Runs the button's action: Clear empties the text, ShowPassword toggles IsPassword.
		/// </summary>
		public void PressButton()
		{
			switch (Button)
			{
				case EntryButton.Clear:
					Text = string.Empty;
					break;
				case EntryButton.ShowPassword:
					IsPassword = !IsPassword;
					break;
			}
		}
	}
}
