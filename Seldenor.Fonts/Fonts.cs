namespace Seldenor.Fonts
{
	/// <summary>
	/// Font family names of the bundled fonts, as each platform wants them.
	/// </summary>
	public static class Fonts
	{
		public static class XamarinForms
		{
			public const string FA5Regular_iOS = "FontAwesome5Free-Regular";
			public const string FA5Regular_Android = "fa-regular-400.otf#Font Awesome 5 Free Regular";
			public const string FA5_iOS = "FontAwesome5Free-Solid";
			public const string FA5_Android = "fa-solid-900.otf#Font Awesome 5 Free Solid";
			public const string Monospace_iOS = "Menlo";
			public const string Monospace_Android = "monospace";
		}
	}
}
