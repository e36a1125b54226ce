/*
 * Hosts the app's root flyout page for MainViewModel and reacts whenever Detail is replaced. Each
 * new navigation-page detail gets a black shadow of radius 5, and the flyout's MainMenuViewModel
 * is passed the view model type of the page now shown.
 */
using System.ComponentModel;
using System.Linq;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using TorriRen.Core.ViewModels.Main;
using TorriRen.UI.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(
        Position = MasterDetailPosition.Root,
        WrapInNavigationPage = false,
        NoHistory = true)]
    [Preserve(AllMembers = true)]
    public partial class MainPage : MvxMasterDetailPage<MainViewModel>
    {
        public MainPage()
        {
            InitializeComponent();

            PropertyChanged += MainPage_PropertyChanged;
        }

        /// <summary>
        /// The base call raises PropertyChanged, so MainPage_PropertyChanged updates the menu
        /// before the shadow is added.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Detail))
            {
                TryAddShadow(Detail);
            }
        }

        private void TryAddShadow(Element element)
        {
            // Checking for an existing ShadowEffect keeps a reused navigation page from collecting
            // a second shadow.
            if (element is NavigationPage page &&
                page.Effects.All(e => !(e is ShadowEffect)))
            {
                page.Effects.Add(new ShadowEffect { Color = Color.Black, Radius = 5 });
            }
        }

        private void MainPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Detail))
            {
                // The cast requires the flyout's binding context to be a MainMenuViewModel; a
                // detail that is not a NavigationPage with a current page is ignored.
                var viewModel = (MainMenuViewModel)Flyout.BindingContext;

                if (Detail is NavigationPage navigationPage &&
                    navigationPage.CurrentPage is Page page)
                {
                    viewModel.UpdateSelectedPage(page.BindingContext.GetType());
                }
            }
        }
    }
}
