// Stand-in for FFImageLoading.Forms (not served here): the image view the pages place, its cache-key hook and the platform start call.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	public interface ICacheKeyFactory { }

	public class CachedImage : View
	{
		public static readonly BindableProperty SourceProperty =
			BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null);

		public static readonly BindableProperty AspectProperty =
			BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

		public ImageSource Source
		{
			get => (ImageSource)GetValue(SourceProperty);
			set => SetValue(SourceProperty, value);
		}

		public Aspect Aspect
		{
			get => (Aspect)GetValue(AspectProperty);
			set => SetValue(AspectProperty, value);
		}

		public bool DownsampleToViewSize { get; set; }

		public ICacheKeyFactory CacheKeyFactory { get; set; }
	}
}

namespace FFImageLoading.Forms.Platform
{
	public static class CachedImageRenderer
	{
		public static void Init(bool? enableFastRenderer)
		{
		}
	}
}
