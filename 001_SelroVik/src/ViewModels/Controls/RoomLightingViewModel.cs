/*
 * Controls the lighting of one space, either as a level or, when built in scene mode, as a choice
 * among preset scenes. Refresh first sends any level changed locally, then reads the current level
 * back and derives IsLightsOn and the matching scene from it. SwitchCommand toggles the lights on
 * or off, and SelectionChangedCommand applies the selected scene and reads the result back. The
 * commands return early while IsBusy is set; Refresh also returns while IsRefreshing is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Pages.Popups;
using ZallaRa.ViewModels;
using ZallaRa;
using ZallaRa.Enum;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Controls
{
    public class RoomLightingViewModel : BaseViewModel
    {
        #region Private Members
        int _nodeId;

        private string _spaceId;
        private bool _isRefreshing;
        private bool _isBusy;
        private string _isBusyContent;
        private bool _isLightsOn;
        /// <summary>
        /// -1 marks a level that has not been read yet; Refresh uses it to show the busy overlay
        /// only on first load.
        /// </summary>
        private float _lighting = -1;
        /// <summary>
        /// Last level read from the API. Refresh sends _lighting first whenever the two differ, so
        /// a level set through Lighting is sent on the next Refresh rather than at once. Both start
        /// at -1, so the first Refresh sends nothing.
        /// </summary>
        private float _lastLighting = -1;
        private bool _isScenes;
        private SpaceSceneModel _selectedScene;

        Command _reportFaultCommand;
        Command _switchCommand;
        Command _selectionChangedCommand;

        #endregion

        #region Read-Only Properties
        public int NodeId => _nodeId;

        public string SpaceId => _spaceId;

        public ObservableCollection<SpaceSceneModel> Scenes { get; set; } = new ObservableCollection<SpaceSceneModel>();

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
        /// ButtonHighlightColor and ButtonLabel are computed from IsLightsOn and have no setters,
        /// so they are raised here to keep them in step.
        /// </summary>
        public bool IsLightsOn
        {
            get => _isLightsOn;
            set
            {
                SetProperty(ref _isLightsOn, value);
                OnPropertyChanged(nameof(ButtonHighlightColor));
                OnPropertyChanged(nameof(ButtonLabel));
            }
        }

        public float Lighting
        {
            get => _lighting;
            set => SetProperty(ref _lighting, value);
        }

        public bool IsScenes
        {
            get => _isScenes;
            set => SetProperty(ref _isScenes, value);
        }

        public SpaceSceneModel SelectedScene
        {
            get => _selectedScene;
            set => SetProperty(ref _selectedScene, value);
        }

        public Color ButtonHighlightColor => IsLightsOn == true ? App.GetThemeColor("ui-success") : App.GetThemeColor("ui-text-alternate");

        public string ButtonLabel => IsLightsOn == true ? AppResources.LightingControl_PowerOn : AppResources.LightingControl_PowerOff;

        #endregion

        #region Public Members

        /// <summary>
        /// Opens the faults page for this space, passing the space id as the sp query value.
        /// </summary>
        public Command ReportFaultCommand => _reportFaultCommand ?? (_reportFaultCommand = new Command(async () =>
        {
            await App.Navigate($@"faults?sp={SpaceId}", true);
        }));

        public Command SwitchCommand => _switchCommand ?? (_switchCommand = new Command(async () =>
        {
            if (IsBusy)
                return;

            IsBusyContent = AppResources.SpaceCatering_BusyClearing;
            IsBusy = true;

            // The state is flipped before sending, so on sends the kept Lighting level (full, 100,
            // when the kept level is 0) and off sends 0. Lighting itself is not changed, so
            // switching back on restores the previous level.
            IsLightsOn = !IsLightsOn;

            var response = await IBSSAPIService.UpdateRoomLightingValue(NodeId, SpaceId, IsLightsOn == true ? (Lighting > 0 ? Lighting : 100) : 0);
            if (!response.IsSuccessful)
            {
                // On failure the state is flipped back so the button matches the lights that did
                // not change, and then a warning is shown.
                IsLightsOn = !IsLightsOn;
                await App.HandleError(response, PopupType.Warning);
            }

            IsBusy = false;
        }));

        public Command SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new Command(async () =>
        {
            if (IsBusy)
                return;

            IsBusyContent = "Changing lighting controls...";
            IsBusy = true;
            IsRefreshing = true;

            // Nothing is sent when no scene is selected, but the flags are still cleared below.
            if (SelectedScene is SpaceSceneModel scene)
            {
                // The scene's Value must parse as an integer, because it is sent as the new level.
                var response = await IBSSAPIService.UpdateRoomLightingValue(NodeId, SpaceId, int.Parse(scene.Value));

                if (response.IsSuccessful)
                {
                    var lightingResponse = await IBSSAPIService.GetRoomLightingAsync(NodeId, SpaceId);

                    if (lightingResponse.IsSuccessful)
                    {
                        var lighting = lightingResponse.Model;

                        // The field is written directly and Lighting is raised by hand.
                        // _lastLighting is not updated here, so the next Refresh sends this level
                        // again before reading.
                        _lighting = lighting.Space_Light_Value;
                        IsLightsOn = lighting.Space_Light_Value > 0;

                        OnPropertyChanged(nameof(Lighting));

                        if (IsScenes)
                        {
                            // Scenes are matched by string: a level of 50 gives "50" and selects
                            // the scene whose Value is "50", while 50.5 gives "50.5", matches no
                            // scene and leaves SelectedScene null.
                            _selectedScene = Scenes.FirstOrDefault(s => s.Value == lighting.Space_Light_Value.ToString());
                            OnPropertyChanged(nameof(SelectedScene));
                        }
                    }
                    else
                        await App.HandleError(lightingResponse, PopupType.Warning);
                }
                else
                    await App.HandleError(response, PopupType.Warning);

            }

            IsRefreshing = false;
            IsBusy = false;
        }));

        #endregion

        /// <summary>
        /// Mode 1 turns on scene mode, and any other value keeps the level control. Scenes are
        /// copied from the envelope, and none are added when it is null.
        /// </summary>
        public RoomLightingViewModel(int nodeid, string spaceId, int mode, SpaceSceneEnvelopeModel scenes)
        {
            _nodeId = nodeid;
            _spaceId = spaceId;

            IsScenes = mode == 1;

            if (scenes != null)
                foreach (var s in scenes.Scenes)
                    this.Scenes.Add(s);
        }

        public async Task Refresh()
        {
            if (IsBusy || IsRefreshing)
                return;

            // The overlay shows only before the first load, when no scene is selected and the
            // level is still -1; later refreshes only set IsRefreshing.
            if (SelectedScene == null && Lighting == -1)
            {
                IsBusy = true;
                IsBusyContent = AppResources.Busy_GettingLatestInfo;
            }

            IsRefreshing = true;

            if (_lastLighting != _lighting)
                await IBSSAPIService.UpdateRoomLightingValue(NodeId, SpaceId, _lighting);

            var response = await IBSSAPIService.GetRoomLightingAsync(NodeId, SpaceId);

            if (response.IsSuccessful)
            {
                var lighting = response.Model;

                // The level is read into the field and _lastLighting is set to match, so the next
                // Refresh sends nothing unless Lighting is changed in between.
                _lighting = lighting.Space_Light_Value;
                IsLightsOn = lighting.Space_Light_Value > 0;
                _lastLighting = _lighting;

                OnPropertyChanged(nameof(Lighting));

                if (IsScenes)
                {
                    _selectedScene = Scenes.FirstOrDefault(s => s.Value == lighting.Space_Light_Value.ToString());
                    OnPropertyChanged(nameof(SelectedScene));
                }
            }
            else
                await App.HandleError(response, PopupType.Warning);

            IsRefreshing = false;
            IsBusy = false;
        }
    }
}
