/*
 * Code-behind for the password-restore page, which narrows the restore form to fit the page and
 * sends the form's completion event to the view model's restore command.
 */
using System;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using TorriRen.Core.ViewModels.UserAuth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.UserAuth
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class RestorePasswordPage : MvxContentPage<RestorePasswordViewModel>
    {
        public RestorePasswordPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Takes a 24-unit margin off the page width but caps the form at 320, so width 300
            // gives 276 and width 400 gives 320.
            gridRestoreForm.WidthRequest = Math.Min(width - 24, 320);
            base.OnSizeAllocated(width, height);
        }

        private void Handle_Completed(object sender, EventArgs e)
        {
            // Runs the restore command with no parameter and does not check CanExecute first.
            ViewModel.RestoreCommand.Execute(null);
        }
    }
}
