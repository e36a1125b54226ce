/*
 * Code-behind for the login page bound to LoginViewModel that keeps the form narrow and chains
 * keyboard completion, so finishing the login entry moves focus to the password entry and
 * finishing the password runs the login command.
 */
using System;
using Seldenor.FormsKit;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using TorriRen.Core.ViewModels.UserAuth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.UserAuth
{
    [XamlCompilation(XamlCompilationOptions.Compile), MvxContentPagePresentation(NoHistory = true, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            // The form gets the page width minus 24, capped at 320, so a 300-wide page gives 276
            // and a 400-wide page gives 320.
            gridLoginForm.WidthRequest = Math.Min(width - 24, 320);
            base.OnSizeAllocated(width, height);
        }

        #region Initialization
        public LoginPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handling & Utilities

        public void Handle_LoginCompleted(object sender, EventArgs e)
        {
            entryPassword.Focus();
        }

        void Handle_PasswordCompleted(object sender, EventArgs e)
        {
            // The command runs with a null parameter.
            ViewModel.LogInCommand.Execute(null);
        }

        #endregion
    }
}
