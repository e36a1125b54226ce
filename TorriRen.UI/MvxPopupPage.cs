/*
 * Keeps its view model in BindingContext: setting ViewModel stores it and then reports
 * ViewCreated, and appearing or disappearing forwards the paired lifecycle calls, each skipped
 * while no view model is set.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace TorriRen.UI
{
    /// <summary>
    /// A popup page with a view model, passing the page lifecycle on like the other Mvx pages.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MvxPopupPage<TViewModel> : PopupPage where TViewModel : class, IMvxViewModel
    {
        public TViewModel ViewModel
        {
            // A binding context of another type reads as null, so no lifecycle call reaches it.
            get => BindingContext as TViewModel;
            set
            {
                BindingContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
            ViewModel?.ViewCreated();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }
}
