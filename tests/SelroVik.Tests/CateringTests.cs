using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.Services;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Bookings.Popups;
using SelroVik.ViewModels.Controls;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;
using Xunit;
using ZallaRa.Models;

namespace SelroVik.Tests
{
    /// <summary>
    /// The input rules of a booking's extras: catering quantities, times and cost code, and equipment.
    /// </summary>
    public class CateringTests
    {
        /// <summary>
        /// A 09:00 to 11:00 booking (UTC) in a building on UTC.
        /// </summary>
        private static SpaceAppointment Booking()
        {
            BuildingService.Instance.SelectedBuilding = new BuildingViewModel(new BuildingModel
            {
                Node_Id = 992, Node_Name = "Harbour Point", Building_TimeZone = "UTC", Catering_Currency = "£", Booking_Time_Min_Allowed = 15, Floors = new List<FloorModel>()
            });
            var start = new DateTime(2030, 1, 7, 9, 0, 0, DateTimeKind.Utc);
            return new SpaceAppointment(null, "B-1", start, start.AddHours(2), "Review", null, true, Color.Default, null, null, true);
        }

        [Fact]
        public void CateringTimesAreClampedIntoTheBooking()
        {
            var order = new CateringCostCodeViewModel(Booking(), false);
            order.StartTimeSpan = new TimeSpan(8, 30, 0);
            order.EndTimeSpan = new TimeSpan(12, 0, 0);
            Assert.Equal(new TimeSpan(9, 0, 0), order.StartTimeSpan);
            Assert.Equal(new TimeSpan(11, 0, 0), order.EndTimeSpan);
            order.StartTimeSpan = new TimeSpan(10, 15, 0);
            Assert.Equal(new TimeSpan(10, 15, 0), order.StartTimeSpan);
        }

        [Fact]
        public void TheCostCodeIsEmptyUntilOneIsTypedOrChosen()
        {
            var order = new CateringCostCodeViewModel(Booking(), true);
            Assert.True(order.CostCodeIsEmpty);
            order.CustomCostCode = "CC-100";
            Assert.False(order.CostCodeIsEmpty);
            order.CustomCostCode = null;
            order.SelectedCostCode = new CostCodeModel { Cost_Code = "CC-200" };
            Assert.False(order.CostCodeIsEmpty);
        }

        [Fact]
        public async Task ConfirmStaysDisabledWhileNothingIsOrdered()
        {
            var catering = new RoomCateringViewModel(11, "MR1", Booking());
            var coffee = new RoomCateringItemViewModel(new RoomServiceModel { Space_Catering_Id = 1, Space_Catering_Title = "Coffee", Space_Catering_Cost = 2.5f });
            catering.RoomServiceItems.Add(coffee);
            Assert.False(await catering.ConfirmOrderCommand.CanExecute.FirstAsync());
            coffee.OrderNum = 2;
            Assert.True(await catering.ConfirmOrderCommand.CanExecute.FirstAsync());
            coffee.OrderNum = 0;
            Assert.False(await catering.ConfirmOrderCommand.CanExecute.FirstAsync());
            catering.Dispose();
        }

        [Fact]
        public async Task AddStaysDisabledUntilAnItemIsChosen()
        {
            var equipment = new RoomEquipmentViewModel(11, "PresentationAid", Booking());
            Assert.False(await equipment.AddItemCommand.CanExecute.FirstAsync());
            equipment.SelectedEquipment = new RoomEquipmentItemViewModel(new EquipmentModel { Equip_Id = "EQ-1", Equip_Type = "PresentationAid" });
            Assert.True(await equipment.AddItemCommand.CanExecute.FirstAsync());
        }
    }
}
