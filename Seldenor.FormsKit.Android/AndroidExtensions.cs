namespace Seldenor.FormsKit.Android
{
	public static class AndroidExtensions
	{
		/// <summary>
		/// Converts density-independent pixels to whole screen pixels for the context's display.
		/// </summary>
		public static int DpToPx(int dp, global::Android.Content.Context context)
		{
			return (int)global::System.Math.Round(dp * context.Resources.DisplayMetrics.Density);
		}
	}
}
