// Stand-in for OxyPlot.Xamarin.Forms (not served here): the view that holds the chart's PlotModel.
using OxyPlot;
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
	public class PlotView : View
	{
		public static readonly BindableProperty ModelProperty =
			BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView), null);

		public PlotModel Model
		{
			get => (PlotModel)GetValue(ModelProperty);
			set => SetValue(ModelProperty, value);
		}
	}
}
