/*
 * Holds the cost code, notes and time window entered for catering on a booking. Start and end
 * times are clamped to the booking's own window, CostCodeIsEmpty tracks whether any code has been
 * given, and GetCostCodes fills the list of codes for the building and reselects a code that was
 * typed earlier.
 */
using DynamicData;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using ZallaRa.Extensions;
using ZallaRa.Models;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Bookings.Popups
{
    public class CateringCostCodeViewModel : ReactiveViewModel
    {
        private TimeSpan _startTimeSpan;
        private TimeSpan _endTimeSpan;

        private string _tz;
        private int _dst;

        [Reactive] public CostCodeModel SelectedCostCode { get; set; }
        [Reactive] public string CustomCostCode { get; set; }
        [Reactive] public bool IsCostCodeRequired { get; set; }
        [Reactive] public bool UseCostCodeList { get; set; }
        [Reactive] public string Notes { get; set; }

        /// <summary>
        /// Filled from the WhenAnyValue pipeline set up in the constructor rather than assigned
        /// directly.
        /// </summary>
        [ObservableAsProperty] public bool CostCodeIsEmpty { get; }

        public TimeSpan StartTimeSpan
        {
            get => _startTimeSpan;
            // Clamps into the booking's window; for a booking from 09:00 to 11:00, 08:00 becomes
            // 09:00 and 12:00 becomes 11:00. Start is not kept before EndTimeSpan.
            set
            {
                if (value < Booking.StartTimeSpan)
                    value = Booking.StartTimeSpan;
                if (value > Booking.EndTimeSpan)
                    value = Booking.EndTimeSpan;
                this.RaiseAndSetIfChanged(ref _startTimeSpan, value);
            }
        }
        public TimeSpan EndTimeSpan
        {
            get => _endTimeSpan;
            // Same clamp as StartTimeSpan, independent of the current start value.
            set
            {
                if (value < Booking.StartTimeSpan)
                    value = Booking.StartTimeSpan;
                if (value > Booking.EndTimeSpan)
                    value = Booking.EndTimeSpan;
                this.RaiseAndSetIfChanged(ref _endTimeSpan, value);
            }
        }
        public SpaceAppointment Booking { get; }
        public ObservableCollection<CostCodeModel> CostCodes { get; } = new();

        public CateringCostCodeViewModel(SpaceAppointment booking, bool isCostCodeRequired)
        {
            var building = BuildingService.Instance.SelectedBuilding;
            _tz = building.TimeZone;
            _dst = building.TimeZoneDST;
            // Booking is set before the time fields, and the fields are written directly, so the
            // initial values skip the clamp and equal the booking's own span.
            Booking = booking;
            _startTimeSpan = booking.StartTimeSpan;
            _endTimeSpan = booking.EndTimeSpan;
            IsCostCodeRequired = isCostCodeRequired;
            UseCostCodeList = building.CateringCostCodeUseList;

            // True only when the typed code is null or empty and no list entry is selected; either
            // one clears it.
            this.WhenAnyValue(x => x.CustomCostCode, x => x.SelectedCostCode, (s, model) => string.IsNullOrEmpty(s) && model == null).ToPropertyEx(this, x => x.CostCodeIsEmpty);
        }

        public async Task GetCostCodes()
        {
            // Cleared before the request, so a failed or empty reply leaves the list empty rather
            // than stale.
            CostCodes.Clear();
            var response = await IBSSAPIService.GetCostCodesAsync(App.LastSelectedBuildingId);
            if (!response.IsSuccessful || response.Model == null)
                return;
            CostCodes.AddRange(response.Model);

            // A typed code is matched exactly against Cost_Code; with no match SelectedCostCode
            // becomes null.
            if (!string.IsNullOrEmpty(CustomCostCode))
                SelectedCostCode = CostCodes.FirstOrDefault(x => x.Cost_Code == CustomCostCode);
        }
    }
}
