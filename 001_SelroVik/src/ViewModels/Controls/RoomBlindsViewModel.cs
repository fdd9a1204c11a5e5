/*
 * Lets a page set a room's blinds to one of five fixed openings and shows the opening the service
 * reports. Scenes holds the choices, with Value strings 100, 75, 50, 25 and 0.
 * SelectionChangedCommand sends the chosen Value as a number, and Refresh reads the current value
 * and selects the scene whose Value equals it as text. IsBusy keeps a selection from being sent
 * while another send or a first load is running.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using ZallaRa.ViewModels;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Controls
{
    public class RoomBlindsViewModel : BaseViewModel
    {
        private int _nodeId;
        private string _spaceId;

        private bool _isRefreshing;
        private bool _isBusy;
        private string _isBusyContent;

        private SpaceSceneModel _selectedScene;

        private Command _reportFaultCommand;
        private Command _selectionChangedCommand;

        /* Properties */
        public int NodeId => _nodeId;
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


        /// <summary>
        /// Order runs from fully open down to closed. Each Value must parse as a float for
        /// SelectionChangedCommand, and must equal the service's value turned to text for Refresh
        /// to find it.
        /// </summary>
        public ObservableCollection<SpaceSceneModel> Scenes { get; set; } = new ObservableCollection<SpaceSceneModel>()
        {
            new SpaceSceneModel()
            {
                Name = AppResources.BlindControl_100,
                Icon = "blinds_open",
                Value = "100"
            },
            new SpaceSceneModel()
            {
                Name = AppResources.BlindControl_75,
                Icon = "blinds_75",
                Value = "75"
            },
            new SpaceSceneModel()
            {
                Name = AppResources.BlindControl_50,
                Icon = "blinds_50",
                Value = "50"
            },
            new SpaceSceneModel()
            {
                Name = AppResources.BlindControl_25,
                Icon = "blinds_25",
                Value = "25"
            },
            new SpaceSceneModel()
            {
                Name = AppResources.BlindControl_0,
                Icon = "blinds_closed",
                Value = "0"
            },
        };

        public SpaceSceneModel SelectedScene
        {
            get => _selectedScene;
            set => SetProperty(ref _selectedScene, value);
        }

        public Command ReportFaultCommand => _reportFaultCommand ?? (_reportFaultCommand = new Command(
                                                 async () =>
                                                 {
                                                     await App.Navigate($"faults?sp={SpaceId}", true);
                                                 }));

        public Command SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new Command(
                                                      async () =>
                                                      {
                                                          if (IsBusy) return;

                                                          IsBusyContent = AppResources.BlindControl_Busy;
                                                          IsBusy = true;
                                                          // With nothing selected, no call is made and the
                                                          // busy flag is just cleared.
                                                          if (SelectedScene != null)
                                                              await IBSSAPIService.UpdateRoomBlindsValue(NodeId,SpaceId, float.Parse(SelectedScene.Value));
                                                          IsBusy = false;
                                                      }));


        public RoomBlindsViewModel(int nodeid, string spaceId)
        {
            _nodeId = nodeid;
            _spaceId = spaceId;
        }


        public async Task Refresh()
        {
            if (IsBusy || IsRefreshing) return;

            // Only the first load, before any scene is known, shows the busy message.
            if (SelectedScene == null)
            {
                IsBusy = true;
                IsBusyContent = AppResources.Busy_GettingLatestInfo;
            }

            IsRefreshing = true;

            var response = await IBSSAPIService.GetRoomBlindsAsync(NodeId, SpaceId);
            // A failed read leaves the selection unchanged and shows no error.
            if (response.IsSuccessful)
            {
                // A reported value of 50 becomes "50" and matches the half-open scene; a value
                // such as 60 matches none, so the current selection is kept.
                var scene = Scenes.FirstOrDefault(s => s.Value.Equals(response.Model.Space_Blind_Value.ToString()));
                if (scene != null) SelectedScene = scene;
            }

            IsRefreshing = false;
            IsBusy = false;
        }
    }
}
