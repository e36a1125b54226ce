/*
 * Chooses the row template for each trip list entry from its TripItemType, with staying entries
 * split by whether they are first. The six templates are plain settable properties assigned from
 * outside; an unassigned one is returned as null.
 */
using System;
using MvvmCross;
using TorriRen.Core.ViewModels.Tracker.Trips;
using Xamarin.Forms;

namespace TorriRen.UI.Pages.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripListItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DrivingItem { get; set; }
        public DataTemplate StayingItem { get; set; }
        public DataTemplate FirstItem { get; set; }
        public DataTemplate SummaryItem { get; set; }
        public DataTemplate RuntimeItem { get; set; }
        public DataTemplate RuntimeSummaryItem { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Every item must be a TripItemViewModelBase; anything else makes the cast throw.
            var viewModel = (TripItemViewModelBase)item;

            switch (viewModel.Type)
            {
                case TripItemType.Driving:
                    return DrivingItem;

                case TripItemType.Staying:
                    // A staying entry that is first gets FirstItem instead of StayingItem.
                    if (!viewModel.IsFirst)
                        return StayingItem;
                    else
                        return FirstItem;

                case TripItemType.Summary:
                    return SummaryItem;

                case TripItemType.Runtime:
                    return RuntimeItem;

                case TripItemType.RuntimeSummary:
                    return RuntimeSummaryItem;

                // Any type not handled above raises ArgumentException naming that type.
                default:
                    throw new ArgumentException($"Trip {viewModel.Type} is not supported");
            }
        }
    }
}
