using System;
using System.Linq;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;
using ZallaRa.Extensions;
using ZallaRa.Models;

namespace SelroVik.ViewModels.Bookings
{
    /// <summary>
    /// A booking found by a colleague search: where and when the colleague is, with the space it is in.
    /// </summary>
    public class BookingViewModel : ReactiveViewModel
    {
        /// <summary>
        /// The building and space are looked up among the known buildings by the booking's node and space.
        /// </summary>
        public BookingViewModel(BookingModel model)
        {
            Model = model ?? new BookingModel();
            BuildingModel = BuildingService.Instance.Buildings.FirstOrDefault(b => b.BuildingId == Model.Node_Id || b.Floors.Any(f => f.NodeId == Model.Node_Id));
            Space = BuildingModel?.Spaces.FirstOrDefault(s => s.SpaceId == Model.Space_Id);
        }

        public BookingModel Model { get; }

        public BuildingViewModel BuildingModel { get; }

        public SpaceViewModel Space { get; }

        public string Booking_Id => Model.Booking_Id;
        public string Booking_Name => Model.Booking_Name;
        public DateTime? Booking_Start => Model.Booking_Start;
        public DateTime? Booking_End => Model.Booking_End;
        public string Booking_Owner_Name => Model.Booking_Owner_Name;
        public string Booking_Owner_Email => Model.Booking_Owner_Email;
        public string Booking_Status => Model.Booking_Status;

        public string Space_Name => Space?.Name ?? Model.Space_Id;

        /// <summary>
        /// The space's photo, or the space icon when it has none.
        /// </summary>
        public ImageSource Space_Image => Space?.Image ?? "space";

        public bool IsImageIcon => Space?.Image == null;

        public string Building => BuildingModel?.Name;

        public bool IsBuildingIconVisible => !string.IsNullOrEmpty(Building);

        public string Time => Model.Booking_Start == null || Model.Booking_End == null ? null
            : $"{Model.Booking_Start.Value.ToTimeZone(BuildingModel?.TimeZone, BuildingModel?.TimeZoneDST ?? 0):HH:mm} - {Model.Booking_End.Value.ToTimeZone(BuildingModel?.TimeZone, BuildingModel?.TimeZoneDST ?? 0):HH:mm}";

        public bool IsTimeVisible => Time != null;

        public bool IsStateVisible => !string.IsNullOrEmpty(Model.Booking_Status);
    }
}
