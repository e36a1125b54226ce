/*
 * Popup page that sizes its content frame to the window width and passes an input-completed event
 * to the view model's search command.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Views;
using TorriRen.Core.ViewModels.Map;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Map
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapSearchPage : MvxPopupPage<MapSearchViewModel>
    {
        public MapSearchPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Sizes of zero or less are skipped, so the frame keeps its last width until a real
            // size arrives.
            if (width > 0 && height > 0)
            {
                // A width of 600 caps the frame at 400, while 400 gives 320.
                if (width > 450)
                    frameContent.WidthRequest = 400;
                else
                    frameContent.WidthRequest = width * 0.8;
            }

            base.OnSizeAllocated(width, height);
        }

        private void Handle_Completed(object sender, EventArgs e)
        {
            // The command runs with no parameter.
            ViewModel.SearchCommand.Execute(null);
        }
    }
}
