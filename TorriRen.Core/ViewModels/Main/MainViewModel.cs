/*
 * Opens the app's main layout the first time its view appears. It navigates to the main menu and
 * then to the tracker list as the first page. Later appearances do nothing.
 */
namespace TorriRen.Core.ViewModels.Main
{
    using System;
    using TorriRen.Core.Adapters;
    using TorriRen.Core.ViewModels.Tracker;

    using MvvmCross;
    using MvvmCross.Logging;    
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using Microsoft.Extensions.Logging;
    using MvvmCross.Plugin;
    
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class MainViewModel
        : ViewModelBase
    {
        /// <summary>
        /// Set in the constructor and cleared on the first appearance, so returning to this view
        /// never repeats the navigation.
        /// </summary>
        private bool _isFirstAppearing;

        public MainViewModel(            
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,            
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _isFirstAppearing = true;
        }

        private void RequestMasterDetail()
        {
            MvxNotifyTask.Create(async () =>
            {
                await this.NavigateAsync<MainMenuViewModel>();
                // The menu opens first and the tracker list second, awaited in sequence. Because
                // the task is fire-and-forget, ViewAppearing returns at once.
                await this.NavigateAsync<TrackerListViewModel>();
            });
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            if (_isFirstAppearing)
            {
                _isFirstAppearing = false;
                RequestMasterDetail();
            }
        }
    }
}
