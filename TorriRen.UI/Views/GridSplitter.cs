using MvvmCross;
using System;
using Xamarin.Forms;

namespace TorriRen.UI.Views
{
    /// <summary>
    /// A grip placed in the row (or column) after the map of its parent Grid. Dragging it sets
    /// that map row's height (or column's width) as an absolute size, leaving at least
    /// MinSectionSize for the map and for the rest.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class GridSplitter : TemplatedView
    {
        private const double MinSectionSize = 200;

        private bool _isRowSplitter;
        private double _startSize;

        public GridSplitter()
        {
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        /// <summary>
        /// The implicit style picks the grip by VerticalOptions: Fill gives the column grip, so a
        /// row splitter is centred vertically and fills horizontally.
        /// </summary>
        public bool IsRowSplitter
        {
            get { return _isRowSplitter; }
            set
            {
                _isRowSplitter = value;
                VerticalOptions = value ? LayoutOptions.Center : LayoutOptions.Fill;
                HorizontalOptions = value ? LayoutOptions.Fill : LayoutOptions.Center;
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (!(Parent is Grid grid))
            {
                return;
            }

            var index = (IsRowSplitter ? Grid.GetRow(this) : Grid.GetColumn(this)) - 1;
            var count = IsRowSplitter ? grid.RowDefinitions.Count : grid.ColumnDefinitions.Count;
            if (index < 0 || index >= count)
            {
                return;
            }

            var length = IsRowSplitter ? grid.RowDefinitions[index].Height : grid.ColumnDefinitions[index].Width;

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _startSize = length.IsAbsolute ? length.Value : MinSectionSize;
                    break;

                case GestureStatus.Running:
                    var total = IsRowSplitter ? grid.Height : grid.Width;
                    var size = _startSize + (IsRowSplitter ? e.TotalY : e.TotalX);
                    size = Math.Max(MinSectionSize, Math.Min(size, total - MinSectionSize));

                    if (IsRowSplitter)
                    {
                        grid.RowDefinitions[index].Height = new GridLength(size);
                    }
                    else
                    {
                        grid.ColumnDefinitions[index].Width = new GridLength(size);
                    }
                    break;
            }
        }
    }
}
