/*
 * Shows trackers as markers and polygons on a map, with two tappable labels that switch the map
 * between Normal and Hybrid imagery. View model property changes drive the map, but only after
 * mapView has raised a "Renderer" change. Until then updates are dropped, and the current trackers
 * and polygons are pushed in one go when it arrives. Markers and polygons are rebuilt as fresh
 * lists from the view model collections each time. Tapping a marker's info window looks up the
 * tracker with the same Id and passes it to the view model's InfoWindowTap command.
 */
namespace TorriRen.UI.Pages.Map {
    using Seldenor.FormsKit;
    using TorriRen.UI.Effects;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Rg.Plugins.Popup.Pages;
    using FFImageLoading.Forms;
    using System.Runtime.CompilerServices;
    using MvvmCross.Commands;
    using Seldenor.Fonts;
    using TorriRen.UI.Views;
    using TorriRen.Core.ViewModels.Map;
    using MvvmCross.Forms.Views;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::MvvmCross.Forms.Presenters.Attributes.MvxMasterDetailPagePresentationAttribute(Position=global::MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, NoHistory=true, WrapInNavigationPage=true)]
    [global::MvvmCross.PreserveAttribute(AllMembers=true)]
    public partial class MapPage : MvxContentPage<MapViewModel> {
        
        /// <summary>
        /// Becomes true on the first "Renderer" change and is never reset; every view-model-driven
        /// map update checks it first.
        /// </summary>
        private bool _isMapRendered;
        
        public MapPage() {
            this.InitializeComponent();
            // Subscribed in the constructor so the renderer signal is caught even if it comes
            // before the view model is set.
            this.mapView.PropertyChanged += this.MapView_PropertyChanged;
            this.labelMapNormal.TapCommand = new MvxCommand(() => this.SetMapType(Views.GoogleMaps.MapType.Normal));
            this.labelMapSatellite.TapCommand = new MvxCommand(() => this.SetMapType(Views.GoogleMaps.MapType.Satellite));
            this.SetMapType(Views.GoogleMaps.MapType.Normal);
        }
        
        protected override void OnViewModelSet() {
            base.OnViewModelSet();
            // Hooked here rather than in the constructor because MvvmCross calls OnViewModelSet
            // once ViewModel has been assigned.
            this.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;
        }
        
        private void MapView_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
            // Each "Renderer" change pushes the full tracker and polygon state again, not just the
            // first one.
            if ((e.PropertyName == "Renderer")) {
                this._isMapRendered = true;
                this.UpdateTrackers();
                this.UpdatePolygons();
            }
        }
        
        private void ViewModel_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
            if ((e.PropertyName == "Trackers")) {
                if (this._isMapRendered) {
                    this.UpdateTrackers();
                }
                return;
            }
            if ((e.PropertyName == "Polygons")) {
                if (this._isMapRendered) {
                    this.UpdatePolygons();
                }
                return;
            }
            if ((e.PropertyName == "SelectedTracker")) {
                // A selection cleared to null is ignored, so any open marker stays open.
                if ((this._isMapRendered && (this.ViewModel.SelectedTracker != null))) {
                    this.OpenMarker(this.ViewModel.SelectedTracker.Id);
                }
                return;
            }
            if ((e.PropertyName == "SelectedPosition")) {
                if (this._isMapRendered) {
                    // Moves the camera but keeps the map's current zoom.
                    this.mapView.OpenPosition(new Views.GoogleMaps.CameraMoveRequest(this.ViewModel.SelectedPosition, this.mapView.Zoom));
                }
                return;
            }
            if ((e.PropertyName == "SelectedMapView")) {
                if ((this._isMapRendered && (this.ViewModel.SelectedMapView != null))) {
                    // Unlike SelectedPosition, this applies the zoom stored with the selected
                    // view.
                    this.mapView.OpenPosition(new Views.GoogleMaps.CameraMoveRequest(this.ViewModel.SelectedMapView.Position, this.ViewModel.SelectedMapView.Zoom));
                }
            }
        }
        
        private void SetMapType(Views.GoogleMaps.MapType mapType) {
            // The active label gets the accent background and secondary text colour, and the other
            // gets the reverse. Any value other than Normal, including Satellite, sets the map to
            // Hybrid.
            if ((mapType == Views.GoogleMaps.MapType.Normal)) {
                this.labelMapNormal.TextColor = ((global::Xamarin.Forms.Color)(global::Xamarin.Forms.Application.Current.Resources["ColorTextSecondary"]));
                this.labelMapNormal.BackgroundColor = ((global::Xamarin.Forms.Color)(global::Xamarin.Forms.Application.Current.Resources["ColorAccent"]));
                this.labelMapSatellite.TextColor = ((global::Xamarin.Forms.Color)(global::Xamarin.Forms.Application.Current.Resources["ColorAccent"]));
                this.labelMapSatellite.BackgroundColor = ((global::Xamarin.Forms.Color)(global::Xamarin.Forms.Application.Current.Resources["ColorTextSecondary"]));
                this.mapView.MapType = Views.GoogleMaps.MapType.Normal;
            }
            else {
                this.labelMapNormal.TextColor = ((global::Xamarin.Forms.Color)(global::Xamarin.Forms.Application.Current.Resources["ColorAccent"]));
                this.labelMapNormal.BackgroundColor = ((global::Xamarin.Forms.Color)(global::Xamarin.Forms.Application.Current.Resources["ColorTextSecondary"]));
                this.labelMapSatellite.TextColor = ((global::Xamarin.Forms.Color)(global::Xamarin.Forms.Application.Current.Resources["ColorTextSecondary"]));
                this.labelMapSatellite.BackgroundColor = ((global::Xamarin.Forms.Color)(global::Xamarin.Forms.Application.Current.Resources["ColorAccent"]));
                this.mapView.MapType = Views.GoogleMaps.MapType.Hybrid;
            }
        }
        
        private void UpdatePolygons() {
            // Replaces the whole polygon set; a null collection clears the map's polygons.
            global::System.Collections.Generic.IList<global::TorriRen.Core.ViewModels.Map.PolygonViewModel> viewModels = this.ViewModel.Polygons;
            if ((viewModels == null)) {
                this.mapView.Polygons = null;
            }
            else {
                this.mapView.Polygons = viewModels.Select(p => new Views.GoogleMaps.MapPolygon {
                    Id = p.Id,
                    Points = p.Points,
                    Title = p.Title
                }).ToList();
            }
        }
        
        private void UpdateTrackers() {
            global::System.Collections.Generic.IList<global::TorriRen.Core.ViewModels.Tracker.TrackerListItemViewModel> viewModels = this.ViewModel.Trackers;
            if ((viewModels == null)) {
                this.mapView.Markers = null;
            }
            else {
                // Builds a new list so the map gets a fresh snapshot rather than the view model's
                // live collection. The tracker's Time is shown as the snippet and its StatusIcon
                // as the sub-icon.
                this.mapView.Markers = viewModels.Select(m => new Views.GoogleMaps.MapMarker {
                    Position = m.Position,
                    Title = m.Name,
                    Snippet = m.Time,
                    Icon = m.MarkerIcon,
                    SubIcon = m.StatusIcon,
                    Id = m.Id
                }).ToList();
                // Replacing Markers drops the old marker objects, so the selected tracker's marker
                // is opened again on the new list.
                if ((this.ViewModel.SelectedTracker != null)) {
                    this.OpenMarker(this.ViewModel.SelectedTracker.Id);
                }
            }
        }
        
        private void Handle_InfoWindowTapped(object sender, Views.GoogleMaps.MapMarker e) {
            // Nothing happens if the view model has no tracker list or no tracker matches the
            // tapped marker's Id.
            if ((this.ViewModel.Trackers == null)) {
                return;
            }
            global::TorriRen.Core.ViewModels.Tracker.TrackerListItemViewModel tracker = this.ViewModel.Trackers.FirstOrDefault(t => (t.Id == e.Id));
            if ((tracker == null)) {
                return;
            }
            // The null-conditional call skips the tap when no command is bound.
            this.ViewModel.InfoWindowTap?.Execute(tracker);
        }
        
        private void OpenMarker(Guid guid) {
            // Markers is null before the first tracker update or after a null Trackers list, so
            // there is nothing to open.
            if ((this.mapView.Markers == null)) {
                return;
            }
            // The lookup compares marker Ids with the view model's current SelectedTracker Id; if
            // no marker matches, nothing is opened.
            Views.GoogleMaps.MapMarker marker = this.mapView.Markers.FirstOrDefault(m => (m.Id == this.ViewModel.SelectedTracker.Id));
            if ((marker == null)) {
                return;
            }
            this.mapView.OpenMarker(marker);
        }
    }
}
