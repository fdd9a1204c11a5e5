/*
 * Loads the bookings of one space for a chosen day and turns them into appointments. Any change of
 * Date runs the Refresh command, which runs RefreshAsync. That method asks the API for the UTC
 * span of the local day, then clears Appointments and refills it in start order, or hands a failed
 * response to App.HandleError as a warning. IsRefreshing keeps two loads from running at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using Xamarin.Forms;
using ZallaRa.Extensions;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Spaces
{
    /// <summary>
    /// The bookings of one space on one day, mine in the primary colour and others' in the mid tone.
    /// </summary>
    public class SpaceScheduleViewModel : ReactiveViewModel
    {
        public SpaceScheduleViewModel(SpaceViewModel space)
        {
            Space = space;
            Refresh = ReactiveCommand.CreateFromTask(RefreshAsync);
            // WhenAnyValue also emits the current value, so the constructor starts a first load
            // for today.
            this.WhenAnyValue(x => x.Date).Subscribe(_ => Refresh.Execute().Subscribe());
        }

        public SpaceViewModel Space { get; }

        [Reactive] public DateTime Date { get; set; } = DateTime.Today;

        [Reactive] public bool IsRefreshing { get; private set; }

        public ObservableCollection<SpaceAppointment> Appointments { get; } = new ObservableCollection<SpaceAppointment>();

        public ReactiveCommand<Unit, Unit> Refresh { get; }

        private async Task RefreshAsync()
        {
            // A Date change that arrives during a load returns here, so it does not start a second
            // load.
            if (Space == null || IsRefreshing)
                return;
            IsRefreshing = true;
            // The window runs from local midnight to the next local midnight, converted to UTC: at
            // UTC+1 it runs from 23:00 UTC on the day before to 23:00 UTC.
            var start = Date.Date;
            var response = await IBSSAPIService.GetSpaceBookingsAsync(Space.NodeId, Space.SpaceId, start.ToUniversalTime(), start.AddDays(1).ToUniversalTime());
            // The list is cleared before the response is checked, so a failed load leaves it
            // empty.
            Appointments.Clear();
            if (response.IsSuccessful && response.Model != null)
            {
                foreach (var b in response.Model.OrderBy(b => b.Booking_Start))
                {
                    var isMine = string.Equals(b.Booking_Owner_Email, App.User?.Username, StringComparison.InvariantCultureIgnoreCase);
                    // Another user's private booking shows its owner's name in place of its title.
                    // Times come back from UTC to local, and any positive flag means all-day.
                    Appointments.Add(new SpaceAppointment(Space, b.Booking_Id, b.Booking_Start.UtcToLocal(), b.Booking_End.UtcToLocal(),
                        b.Booking_IsPrivate > 0 && !isMine ? b.Booking_Owner_Name : b.Booking_Name, null, isMine,
                        App.GetThemeColor(isMine ? "ui-primary" : "ui-mid-tone"), null, null, true)
                    {
                        IsAllDay = b.Booking_All_Day > 0,
                        NodeId = b.Node_Id
                    });
                }
            }
            else
                await App.HandleError(response, PopupType.Warning);
            IsRefreshing = false;
        }
    }
}
