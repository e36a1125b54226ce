/*
 * Code-behind for the settings page: it builds the page from its XAML and caps the width of its
 * grid as the page is sized.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using TorriRen.Core.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, NoHistory = true, Position = MasterDetailPosition.Detail)]
    [Preserve(AllMembers = true)]
    public partial class SettingsPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The grid takes the page width less 24, capped at 640, so a 400-wide page gives a
            // 376-wide grid and a 1000-wide page gives 640.
            grid.WidthRequest = Math.Min((width - 24), 640);
            base.OnSizeAllocated(width, height);
        }
    }
}
