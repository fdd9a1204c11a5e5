/*
 * Shows and sets the temperature setpoint of one space next to its measured temperature. Refresh
 * reads both values from the API. ChangeTemperature steps the setpoint within the building's
 * limits, and setting Temperature calls OnTemperatureChange, which sends the new setpoint. Refresh
 * writes the setpoint field directly so that a value read from the API is not sent straight back.
 */
using System;
using System.Threading.Tasks;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using ZallaRa.ViewModels;
using ZallaRa;
using ZallaRa.Enum;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Controls
{
    public class RoomTemperatureViewModel : BaseViewModel
    {
        #region Private Members
        int _nodeId;

        private string _spaceId;
        private bool _isRefreshing;
        private bool _isBusy;
        private string _isBusyContent;
        private float _temperature;
        private float _currentTemperature;
 
        Command _reportFaultCommand;
        Command _changeTemperature;

        #endregion

        #region Read-Only Properties

        public int NodeId => _nodeId;

        #endregion

        #region Public Properties

        public string SpaceId => _spaceId;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string IsBusyContent
        {
            get => _isBusyContent;
            set => SetProperty(ref _isBusyContent, value);
        }

        public float Temperature
        {
            get => _temperature;
            set
            {
                SetProperty(ref _temperature, value, onChanged: OnTemperatureChange);
                OnPropertyChanged(nameof(TemperatureText));
            }
        }

        public float CurrentTemperature
        {
            get => _currentTemperature;
            set
            {
                SetProperty(ref _currentTemperature, value);
                OnPropertyChanged(nameof(CurrentTempText));
            }
        }

        /// <summary>
        /// Limits come from the selected building when above 1, and otherwise default to 15 and 35:
        /// a building low of 0 gives 15, and a low of 18 gives 18. They are read again on each
        /// access.
        /// </summary>
        public float MinTemp => BuildingService.Instance.SelectedBuilding.Env_Temp_Lo > 1 ? BuildingService.Instance.SelectedBuilding.Env_Temp_Lo : 15;
        public float MaxTemp => BuildingService.Instance.SelectedBuilding.Env_Temp_Hi > 1 ? BuildingService.Instance.SelectedBuilding.Env_Temp_Hi : 35;

        /// <summary>
        /// F1 shows one decimal place, so a setpoint of 21 is shown as 21.0ºC.
        /// </summary>
        public string TemperatureText => $@"{_temperature:F1}ºC";

        public string CurrentTempText => $@"{_currentTemperature:F1}ºC";

        public string MinTempText => $@"{MinTemp:F1}ºC";

        public string MaxTempText => $@"{MaxTemp:F1}ºC";

        #endregion

        #region Commands

        public Command ReportFaultCommand => _reportFaultCommand ?? (_reportFaultCommand = new Command(async () =>
        {
            await App.Navigate($@"faults?sp={SpaceId}", true);
        }));

        public Command ChangeTemperature => _changeTemperature ?? (_changeTemperature = new Command((value) => {

            // The command parameter is a step, as text or a number such as "-0.5" or 0.5; a value
            // that does not parse does nothing. For example, a setpoint of 34.8 stepped by 0.5
            // gives 35.3, which is clamped to the default MaxTemp of 35.
            if (float.TryParse(value.ToString(), out var change))
            {
                var newValue = Temperature + change;

                if (newValue > MaxTemp)
                    newValue = MaxTemp;
                else if (newValue < MinTemp)
                    newValue = MinTemp;

                // Goes through the setter, so the clamped value is sent by OnTemperatureChange.
                Temperature = newValue;
            }
        }));

        #endregion

        public RoomTemperatureViewModel(int nodeid, string spaceId)
        {
           _nodeId = nodeid;
           _spaceId = spaceId;
        }

        public async Task Refresh()
        {
            if (IsBusy || IsRefreshing)
                return;

            // Both values start at 0, so the busy overlay shows until the first successful read.
            if (Temperature == 0 || CurrentTemperature == 0)
            {
                IsBusy = true;
                IsBusyContent = AppResources.Busy_GettingLatestInfo;
            }

            IsRefreshing = true;

            var response = await IBSSAPIService.GetRoomTemperatureAsync(NodeId, SpaceId);

            if (response.IsSuccessful)
            {
                var temp = response.Model;

                // The field is set directly to bypass OnTemperatureChange; the two notifications
                // below do what the setter would have done.
                _temperature = temp.Space_Temp_SP;
                CurrentTemperature = temp.Space_Temp_Value;
                OnPropertyChanged(nameof(Temperature));
                OnPropertyChanged(nameof(TemperatureText));

            }
            else
                await App.HandleError(response, PopupType.Warning);

            IsRefreshing = false;
            IsBusy = false;
        }

        /// <summary>
        /// Runs as the setter's change callback, hence async void. A change made while busy or
        /// during a Refresh is not sent; one made during a send is sent after it. Setting
        /// IsRefreshing makes a Refresh started during the send return early.
        /// </summary>
        private async void OnTemperatureChange()
        {
            if (IsBusy || IsRefreshing)
                return;

            IsRefreshing = true;

            float sent;
            // Example: if the setpoint moves from 21 to 21.5 while 21 is being sent, 21.5 is sent
            // on the next pass, and the loop ends once the value sent equals the current setpoint.
            do
            {
                sent = Temperature;
                await IBSSAPIService.UpdateRoomTemperatureValue(NodeId, SpaceId, sent);
            } while (sent != Temperature);

            IsRefreshing = false;
        }
    }
}
