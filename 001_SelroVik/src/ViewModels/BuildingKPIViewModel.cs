using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Languages;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// One KPI of a building (occupancy, free desks, a queue ...): its name, units and range from the API, and
    /// its latest value, which SetValue gives it. Until the first value it shows a placeholder.
    /// </summary>
    public class BuildingKPIViewModel : ReactiveViewModel
    {
        public BuildingKPIViewModel(BuildingKPIModel model)
        {
            Model = model;
            Label = new LocalizedString(() => Localization.GetLocalizedString(model.BuildingKPI_Name));
            TapCommand = new Command(async () => await RefreshValue());
        }

        public BuildingKPIModel Model { get; }

        public int BuildingKPIId => Model.BuildingKPIId;

        public LocalizedString Label { get; }

        public ImageSource Icon => string.IsNullOrEmpty(Model.BuildingKPI_Icon) ? null : ImageSource.FromFile(Model.BuildingKPI_Icon);

        public string Units => string.IsNullOrEmpty(Model.BuildingKPI_Units) ? null : Model.BuildingKPI_Units;

        public bool IsQueueIconVisible => Model.BuildingKPI_Type == "Queue";

        public bool IsTaskKPI => Model.BuildingKPI_Type == "Tasks";

        public bool IsSliderVisible => Model.BuildingKPI_Max > Model.BuildingKPI_Min;

        [Reactive]
        public bool IsInitialized { get; set; }

        public double Value { get; private set; }

        public string ValueText => IsInitialized ? Value.ToString("0.#") : string.Empty;

        /// <summary>
        /// Where the value lies in the KPI's range, from 0 to 1.
        /// </summary>
        public double ValuePercent => IsSliderVisible ? Math.Max(0, Math.Min(1, (Value - Model.BuildingKPI_Min) / (Model.BuildingKPI_Max - Model.BuildingKPI_Min))) : 0;

        /// <summary>
        /// Green in the lower half of the range, amber up to 80 %, red above.
        /// </summary>
        public Color ProgressColor => App.GetThemeColor(ValuePercent >= .8 ? "ui-error" : ValuePercent >= .5 ? "ui-warn" : "ui-success");

        /// <summary>
        /// Asks the API for the KPI's value again.
        /// </summary>
        public ICommand TapCommand { get; }

        public Task SetValue(double value)
        {
            Value = value;
            IsInitialized = true;
            this.RaisePropertyChanged(nameof(Value));
            this.RaisePropertyChanged(nameof(ValueText));
            this.RaisePropertyChanged(nameof(ValuePercent));
            this.RaisePropertyChanged(nameof(ProgressColor));
            return Task.CompletedTask;
        }

        private async Task RefreshValue()
        {
            var response = await IBSSAPIService.GetKPIUpdateValuesAsync(Model.Node_Id);
            var value = response.IsSuccessful ? response.Model?.FirstOrDefault(v => v.BuildingKPI_Id == BuildingKPIId) : null;
            if (value != null)
                await SetValue(value.BuildingKPI_Value);
        }
    }
}
