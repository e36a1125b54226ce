/*
 * Builds the menu header in code from two labels bound by path to Username and Email. The paths
 * resolve against the BindingContext that the view inherits from its parent.
 */
using MvvmCross;
using TorriRen.Core.ViewModels.Main;
using Xamarin.Forms;

namespace TorriRen.UI.Pages.Main
{
    /// <summary>
    /// The menu's header: the signed-in user's name and e-mail from MainMenuViewModel.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MainMenuHeaderView : StackLayout
    {
        public MainMenuHeaderView()
        {
            // In the order left, top, right, bottom, which leaves extra room above the name.
            Padding = new Thickness(12, 24, 12, 12);
            Spacing = 2;
            // The resource keys must exist in Application.Current when this view is built. A
            // missing key throws, and a value that is not a Color fails the cast.
            BackgroundColor = (Color)Application.Current.Resources["ColorPrimary"];

            var labelName = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Application.Current.Resources["ColorTextSecondary"],
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            labelName.SetBinding(Label.TextProperty, nameof(MainMenuViewModel.Username));

            var labelEmail = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = (Color)Application.Current.Resources["ColorTextSecondary"],
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            labelEmail.SetBinding(Label.TextProperty, nameof(MainMenuViewModel.Email));

            Children.Add(labelName);
            Children.Add(labelEmail);
        }
    }
}
