using System;
using System.Collections.ObjectModel;
using System.Linq;
using SelroVik.Services;
using SelroVik.Services.Interface;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZallaRa.Models;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// One building of the organisation, as the API's organisation tree gives it, with its floors and its
    /// settings (time zone, working hours, catering and booking rules). Areas that hang their own data on a
    /// building (spaces, equipment, KPIs, search settings) add it in their own part of this class.
    /// </summary>
    public partial class BuildingViewModel : ReactiveViewModel
    {
        public BuildingViewModel(BuildingModel model)
        {
            Model = model;
            Floors = new ObservableCollection<FloorViewModel>((model.Floors ?? Enumerable.Empty<FloorModel>()).Select(f => new FloorViewModel(f)));
        }

        public BuildingModel Model { get; }

        public int BuildingId => Model.Node_Id;

        public string Name => Model.Node_Name;

        public ImageSource Image => Uri.TryCreate(Model.Building_ImageURI, UriKind.Absolute, out var uri) ? ImageSource.FromUri(uri) : null;

        public ObservableCollection<FloorViewModel> Floors { get; }

        /// <summary>
        /// The floors offered for searching and defaults: every floor of the building.
        /// </summary>
        public ObservableCollection<FloorViewModel> AvailableFloors => Floors;

        public string TimeZone => Model.Building_TimeZone;

        public int TimeZoneDST => Model.Building_TimeZone_DST;

        public double WorkHoursStartTime => Model.Work_Hours_Start.TotalHours;

        public double WorkHoursEndTime => Model.Work_Hours_End.TotalHours;

        /// <summary>
        /// The building keeps one set of hours: the office closes when the working day ends.
        /// </summary>
        public double OfficeHoursEnd => WorkHoursEndTime;

        /// <summary>
        /// The minute steps booking times may take: the building's one step, or none when it sets none.
        /// </summary>
        public int[] BookingTimeMinAllowed => Model.Booking_Time_Min_Allowed > 0 ? new[] { Model.Booking_Time_Min_Allowed } : null;

        public int PreBookCatDays => Model.Catering_PreBook_Days;

        public TimeSpan PreBookCatTime => Model.Catering_PreBook_Time;

        public string CateringCurrency => Model.Catering_Currency;

        public bool CateringCostCodeUseList => Model.Catering_Cost_Code_Use_List != 0;

        public float Env_Temp_Lo => Model.Env_Temp_Lo;

        public float Env_Temp_Hi => Model.Env_Temp_Hi;

        /// <summary>
        /// Records that equipment of this building became, or stopped being, one of the user's favourites (the
        /// caller has told the server).
        /// </summary>
        public void SetFavouriteEquipment(string equipId, bool isFavourite) =>
            (Locator.Current.GetService<IPreferenceService>() as PreferenceService)?.SetFavouriteEquipment(equipId, isFavourite);

        public Location GetLocation() => new Location(Model.Building_Latitude, Model.Building_Longitude);

        public override string ToString() => Name;
    }
}
