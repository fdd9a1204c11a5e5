using System.Collections.Generic;
using SelroVik.Services;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Controls;
using Xunit;
using ZallaRa.Models;

namespace SelroVik.Tests
{
    /// <summary>
    /// The room controls' input rules: the setpoint's limits and a control tapped while busy.
    /// </summary>
    public class RoomControlsTests
    {
        private static void SelectBuilding(float low, float high) =>
            BuildingService.Instance.SelectedBuilding = new BuildingViewModel(new BuildingModel
            {
                Node_Id = 991, Node_Name = "Harbour Point", Env_Temp_Lo = low, Env_Temp_Hi = high, Floors = new List<FloorModel>()
            });

        [Fact]
        public void TemperatureStepsAreClampedToTheBuildingLimitsAndANonNumericStepIsIgnored()
        {
            SelectBuilding(16, 28);
            var temperature = new RoomTemperatureViewModel(11, "MR1");
            temperature.ChangeTemperature.Execute("0.5");
            Assert.Equal(16f, temperature.Temperature);
            temperature.ChangeTemperature.Execute("20");
            Assert.Equal(28f, temperature.Temperature);
            temperature.ChangeTemperature.Execute("warmer");
            Assert.Equal(28f, temperature.Temperature);

            // Limits of 1 or less are unset: 15 to 35 apply.
            SelectBuilding(0, 0);
            temperature.ChangeTemperature.Execute("10");
            Assert.Equal(35f, temperature.Temperature);
        }

        [Fact]
        public void APresetChosenWhileBusyIsNotSent()
        {
            var blinds = new RoomBlindsViewModel(11, "MR1") { IsBusy = true };
            blinds.SelectedScene = blinds.Scenes[0];
            blinds.SelectionChangedCommand.Execute(null);
            Assert.Null(blinds.IsBusyContent);
            Assert.True(blinds.IsBusy);
        }
    }
}
