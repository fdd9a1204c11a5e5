using System;
using System.Linq;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using Xamarin.Forms;

namespace SelroVik.Pages.Workspace
{
    /// <summary>
    /// Opened by the route schedule?sp=: the space's bookings of a day, each row built by ScheduleRowTemplate.
    /// </summary>
    public partial class SpaceSchedulePage
    {
        private string _spaceId;

        public string SpaceId
        {
            set => _spaceId = string.IsNullOrEmpty(value) ? null : Uri.UnescapeDataString(value);
        }

        public SpaceSchedulePage()
        {
            InitializeComponent();
            var parents = new object[] { this };
            BindableLayout.SetItemTemplate(ScheduleList, new DataTemplate(() => new ScheduleRowTemplate { parentValues = parents }.LoadDataTemplate()));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext != null || _spaceId == null)
                return;
            foreach (var building in BuildingService.Instance.Buildings.ToList())
                await building.LoadSpacesAsync();
            var space = BuildingService.Instance.Buildings.SelectMany(b => b.Spaces).FirstOrDefault(s => s.SpaceId == _spaceId);
            if (space != null)
                BindingContext = new SpaceScheduleViewModel(space);
        }

        private sealed partial class ScheduleRowTemplate
        {
            /// <summary>
            /// The elements whose resources the row's styles are looked up in first.
            /// </summary>
            internal object[] parentValues;
        }
    }
}
