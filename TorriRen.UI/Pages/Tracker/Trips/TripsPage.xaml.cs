/*
 * Lays out a trips page as a map, a splitter, a date bar and a list, and rebuilds the grid's rows
 * and columns whenever a new positive page size arrives. Portrait stacks the map above the other
 * rows, and landscape puts the map in a left column. The map size is read from the view model's
 * settings adapter during layout. It is written back when the page disappears or when the same
 * size is allocated again. The map is centred when the page appears, and again on view-model
 * changes once its renderer exists. List selections go to a command, and appearing rows load their
 * details.
 */
using System;
using System.ComponentModel;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using TorriRen.Core.Models;
using TorriRen.Core.ViewModels.Tracker.Trips;
using TorriRen.UI.Views.GoogleMaps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Tracker.Trips
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class TripsPage : MvxContentPage<TripsViewModel>
    {
        /// <summary>
        /// Smallest size kept for the map, and for the rest of the page, along the axis being
        /// split.
        /// </summary>
        private const double MinSectionSize = 200;

        /// <summary>
        /// Set once the map's Renderer property changes and never cleared here, so later view-model
        /// changes can move the camera.
        /// </summary>
        private bool _isMapRendered;
        /// <summary>
        /// Both start at 0, so the first positive allocation always runs a layout.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        public TripsPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (width > 0 && height > 0)
            {
                // A repeat of the last size skips the layout and records the map's current size
                // instead; base.OnSizeAllocated is not called on this path.
                if (Math.Abs(_lastWidth - width) < Double.Epsilon && Math.Abs(_lastHeight - height) < Double.Epsilon)
                {
                    SaveMapSize();
                    return;
                }

                _lastWidth = width;
                _lastHeight = height;

                // A square page (height equal to width) takes the landscape branch.
                if (height > width) // portrait
                {
                    InitPortraitLayout(width, height);
                }
                else // landscape
                {
                    InitLandscapeLayout(width, height);
                }
            }

            base.OnSizeAllocated(width, height);
        }

        private void InitPortraitLayout(double width, double height)
        {
            // A stored height is pushed into range. With a page height of 800, a stored 150
            // becomes 200, a stored 700 becomes 600, and a negative value becomes 200.
            var mapHeight = ViewModel.SettingsAdapter.TripMapHeight;

            if (mapHeight < 0)
            {
                mapHeight = MinSectionSize;
            }
            else if (mapHeight < MinSectionSize)
            {
                mapHeight = MinSectionSize;
            }
            else if (height - mapHeight < MinSectionSize)
            {
                mapHeight = height - MinSectionSize;
            }

            // The rows are the map at a fixed height, the splitter, the date bar, and the list
            // taking the remaining height; the 28-wide outer columns hold the back and forward
            // labels.
            timelineGrid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = mapHeight },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
            };

            timelineGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = 28 },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = 28 },
            };

            // Row, column and both spans are set explicitly, because these attached values stay on
            // the children from the previous orientation's layout.
            Grid.SetRow(mapView, 0);
            Grid.SetColumn(mapView, 0);
            Grid.SetColumnSpan(mapView, 3);
            Grid.SetRowSpan(mapView, 1);

            Grid.SetRow(gridSplitter, 1);
            Grid.SetColumn(gridSplitter, 0);
            Grid.SetRowSpan(gridSplitter, 1);
            Grid.SetColumnSpan(gridSplitter, 3);
            // Marks the splitter as resizing rows, so dragging it changes the map's height.
            gridSplitter.IsRowSplitter = true;

            Grid.SetRow(labelBack, 2);
            Grid.SetColumn(labelBack, 0);

            Grid.SetRow(datePicker, 2);
            Grid.SetColumn(datePicker, 1);

            Grid.SetRow(labelForward, 2);
            Grid.SetColumn(labelForward, 2);

            Grid.SetRow(listView, 3);
            Grid.SetColumn(listView, 0);
            Grid.SetColumnSpan(listView, 3);
        }

        private void InitLandscapeLayout(double width, double height)
        {
            // With no stored width (negative), the map takes half the page width, capped at 640: a
            // width of 1000 gives 500, and 1600 gives 640. A stored 900 on a width of 1000 is cut
            // to 800.
            var mapWidth = ViewModel.SettingsAdapter.TripMapWidth;

            if (mapWidth < 0)
            {
                mapWidth = Math.Min(width / 2, 640);
            }
            else if (mapWidth < MinSectionSize)
            {
                mapWidth = MinSectionSize;
            }
            else if (width - mapWidth < MinSectionSize)
            {
                mapWidth = width - MinSectionSize;
            }

            timelineGrid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
            };

            // The columns are the map, the splitter, the back label, the date picker filling the
            // middle, and the forward label; the list below spans the last three.
            timelineGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = mapWidth },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = 28 },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = 28 },
            };

            Grid.SetRow(mapView, 0);
            Grid.SetColumn(mapView, 0);
            Grid.SetRowSpan(mapView, 2);
            Grid.SetColumnSpan(mapView, 1);

            Grid.SetRow(gridSplitter, 0);
            Grid.SetColumn(gridSplitter, 1);
            Grid.SetRowSpan(gridSplitter, 2);
            Grid.SetColumnSpan(gridSplitter, 1);
            gridSplitter.IsRowSplitter = false;

            Grid.SetRow(labelBack, 0);
            Grid.SetColumn(labelBack, 2);

            Grid.SetRow(datePicker, 0);
            Grid.SetColumn(datePicker, 3);

            Grid.SetRow(labelForward, 0);
            Grid.SetColumn(labelForward, 4);

            Grid.SetRow(listView, 1);
            Grid.SetColumn(listView, 2);
            Grid.SetColumnSpan(listView, 3);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Centres the map without animation when the page appears.
            UpdateMapCenter(false);
        }

        protected override void OnDisappearing()
        {
            // Saved before the base call, while the map still has its laid-out size.
            SaveMapSize();
            base.OnDisappearing();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void SaveMapSize()
        {
            // Uses the same orientation rule as OnSizeAllocated, so a size is stored under the
            // orientation that produced it; a zero or negative map size is never stored.
            if (Height > Width) // portrait
            {
                if (mapView.Height > 0)
                {
                    ViewModel.SettingsAdapter.TripMapHeight = mapView.Height;
                }
            }
            else if (mapView.Width > 0) // landscape
            {
                ViewModel.SettingsAdapter.TripMapWidth = mapView.Width;
            }
        }

        private void MapView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The Renderer property change is taken as the sign that the map can accept camera
            // moves.
            if (e.PropertyName == "Renderer")
            {
                _isMapRendered = true;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Tracker and DesiredPosition changes both recentre with animation, but only after
                // the map has rendered.
                case nameof(ViewModel.Tracker):
                    if (_isMapRendered)
                    {
                        UpdateMapCenter(true);
                    }
                    break;

                case nameof(ViewModel.DesiredPosition):
                    if (_isMapRendered)
                    {
                        UpdateMapCenter(true);
                    }
                    break;
            }
        }

        private void UpdateMapCenter(bool animated)
        {
            // DesiredPosition is used unless it equals GeoPosition.Empty, in which case the
            // tracker's own position is used.
            var position = ViewModel.DesiredPosition != GeoPosition.Empty
                ? ViewModel.DesiredPosition
                : ViewModel.Tracker.Position;

            if (ViewModel.DesiredLine != null)
            {
                // The zoom is chosen to fit the line into the map's current width and height, and
                // the line replaces any marker, using the tracker's id.
                mapView.OpenPosition(new CameraMoveRequest(position, mapView.GetZoomLevel(ViewModel.DesiredLine, mapView.Width, mapView.Height), animated));

                mapView.Markers = null;
                mapView.Polylines = new[] { new MapPolyline { Id = ViewModel.Tracker.Id, Points = ViewModel.DesiredLine } };
            }
            else
            {
                // Keeps the current zoom but never less than 12: zoom 8 becomes 12, and 15 stays
                // 15.
                mapView.OpenPosition(new CameraMoveRequest(position, Math.Max(12, mapView.Zoom), animated));

                mapView.Polylines = null;
                mapView.Markers = new[]
                {
                    new MapMarker
                    {
                        Id = ViewModel.Tracker.Id,
                        Position = position,
                        Icon = ViewModel.Tracker.MarkerIcon,
                        SubIcon = ViewModel.Tracker.StatusIcon,
                    },
                };
            }
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with null, and this return ends
            // that second pass.
            if (e.SelectedItem == null)
            {
                return;
            }

            var listView = (ListView)sender;
            var item = e.SelectedItem;

            // Deselecting the row lets the same row be tapped again and raise the event again.
            listView.SelectedItem = null;

            if (item is TripItemViewModelBase trip)
            {
                ViewModel.SelectTripCommand.Execute(trip);
            }
        }

        private void Handle_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            if (e.Item is TripItemViewModelBase tripItem)
            {
                // Runs every time an item scrolls into view, so any guard against repeated loading
                // has to live in the command.
                tripItem.LoadDetailsCommand.Execute(null);
            }
        }
    }
}
