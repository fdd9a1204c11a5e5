/*
 * Holds the state of a popup that offers three fixed booking extensions and tracks whether one is
 * picked. The picked item sits in Choice, and IsChoiceSelected follows it through a reactive
 * pipeline set up in the constructor.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace SelroVik.ViewModels.Bookings.Popups
{
    public class ExtendBookingPopupViewModel : ReactiveViewModel
    {
        [ObservableAsProperty] public bool IsChoiceSelected { get; }

        [Reactive] public ExtendBookingItem Choice { get; set; }

        public ObservableCollection<ExtendBookingItem> BookingItems { get; } =
            new ObservableCollection<ExtendBookingItem>()
            {
                new ExtendBookingItem("15 mins", 15),
                new ExtendBookingItem("30 mins", 30),
                new ExtendBookingItem("1 hour", 60)
            };

        public ExtendBookingPopupViewModel() : base(null)
        {
            // Emits the current Choice first, which starts as null, so the flag reads false until
            // an item is chosen.
            this.WhenAnyValue(x => x.Choice)
                .Select(x => x != null)
                .ToPropertyEx(this, x => x.IsChoiceSelected);
        }
    }

    public class ExtendBookingItem
    {
        public string Text { get; set; }
        /// <summary>
        /// Length in minutes, such as 60 for the "1 hour" entry.
        /// </summary>
        public int Value { get; set; }

        public ExtendBookingItem(string text, int value)
        {
            Text = text;
            Value = value;
        }
    }
}
