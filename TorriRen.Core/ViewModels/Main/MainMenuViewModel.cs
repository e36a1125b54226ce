/*
 * Holds the side-menu state: three selectable items for the tracker list, the map and settings,
 * plus the user's name and id read from settings. Selection changes go through ActivateMenuItem,
 * which runs asynchronously, clears any other selection, marks the requested item and, if asked,
 * navigates to its view model. UpdateSelectedPage lets code that has already navigated sync the
 * highlight without navigating again. Initialize marks the tracker list as selected at start.
 */
namespace TorriRen.Core.ViewModels.Main
{
    using MvvmCross;
    using MvvmCross.Logging;    
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using TorriRen.Core.Adapters;
    using TorriRen.Core.ViewModels.Map;
    using TorriRen.Core.ViewModels.Settings;
    using TorriRen.Core.ViewModels.Tracker;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;
    using MvvmCross.Plugin;
    
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class MainMenuViewModel : ViewModelBase
    {
        private readonly ISettingsAdapter _settingsAdapter;
        public readonly IList<MainMenuItemViewModel> _menuItems;

        public MainMenuViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,            
            ILoggerFactory loggerFactory,
            ISettingsAdapter settingsAdapter)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _settingsAdapter = settingsAdapter;
            // Each type handled by GetMenuItem and the switch below is added here exactly once.
            // This is why the First lookup always finds one item for these three types.
            _menuItems = new ObservableCollection<MainMenuItemViewModel>
            {
                new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.TrackerList),
                new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Map),
                new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Settings)
            };
        }

        public IList<MainMenuItemViewModel> MenuItems { get { return _menuItems; } }

        public string Username
        {
            get { return _settingsAdapter.UserFullName; }
        }

        public string Email
        {
            // Returns the saved UserId rather than a separate email setting.
            get { return _settingsAdapter.UserId; }
        }

        private MainMenuItemViewModel GetMenuItem(MainMenuItemViewModel.Types type)
        {
            // First throws if no item has the given type, so only types added in the constructor
            // can be passed.
            return _menuItems.First(mi => mi.Type == type);
        }

        /// <summary>
        /// Runs as fire-and-forget through MvxNotifyTask, so the caller returns before selection
        /// and navigation finish. When andNavigate is false, only the highlighting changes.
        /// </summary>
        public void ActivateMenuItem(MainMenuItemViewModel.Types type, bool andNavigate)
        {
            // Kick off the async operation
            MvxNotifyTask.Create(async () =>
            {
                var item = GetMenuItem(type);
                // This early exit makes repeated calls harmless. For example, a later
                // UpdateSelectedPage for the page just activated finds the item already selected
                // and does nothing.
                if (item.IsSelected)
                {
                    // Item is already selected, there's no need to proceed
                    return;
                }

                // Deselect all menu items
                foreach (var menuItem in _menuItems)
                {
                    if (menuItem.IsSelected)
                    {
                        menuItem.IsSelected = false;
                    }
                }

                // Select our item and navigate to its view model if necessary
                switch (type)
                {
                    case MainMenuItemViewModel.Types.TrackerList:
                        // Selection is set before navigation is awaited, so the highlight changes
                        // even when navigation is slow or fails.
                        item.IsSelected = true;
                        if (andNavigate)
                        {
                            await this.NavigateAsync<TrackerListViewModel>();
                        }
                        break;
                    case MainMenuItemViewModel.Types.Map:
                        item.IsSelected = true;
                        if (andNavigate)
                        {
                            await this.NavigateAsync<MapViewModel>();
                        }
                        break;
                    case MainMenuItemViewModel.Types.Settings:
                        item.IsSelected = true;
                        if (andNavigate)
                        {
                            await this.NavigateAsync<SettingsViewModel>();
                        }
                        break;
                }
            });
        }

        public override Task Initialize()
        {
            // TrackerList is preselected to match the page that MainViewModel opens right after
            // the menu.
            var firstTabMenuItem = GetMenuItem(MainMenuItemViewModel.Types.TrackerList);
            firstTabMenuItem.IsSelected = true;
            return base.Initialize();
        }

        public void UpdateSelectedPage(Type type)
        {
            // Types other than the three page view models are ignored, and the current selection
            // is left unchanged.
            if (type == typeof(TrackerListViewModel))
            {
                ActivateMenuItem(MainMenuItemViewModel.Types.TrackerList, false);
            }
            else if (type == typeof(MapViewModel))
            {
                ActivateMenuItem(MainMenuItemViewModel.Types.Map, false);
            }
            else if (type == typeof(SettingsViewModel))
            {
                ActivateMenuItem(MainMenuItemViewModel.Types.Settings, false);
            }
        }
    }
}
