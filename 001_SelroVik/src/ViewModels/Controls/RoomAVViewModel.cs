/*
 * Lets a page drive a room's audio-visual display for one node and space fixed at construction: a
 * power toggle, a source picker and volume, all through IBSSAPIService. The constructor fills
 * Sources from the supplied scenes. Refresh first pushes any volume change made since the last
 * read, then reloads power, volume and source. SwitchCommand and SelectionChangedCommand each send
 * one change and share the IsBusy and IsRefreshing flags with Refresh, so while one is running the
 * others return at once. Server state is matched back to Sources by comparing each Value string
 * with the reported source number.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Pages.Popups;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using ZallaRa.ViewModels;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Controls
{
    public class RoomAVViewModel : BaseViewModel
    {
        private int _nodeId;
        private string _spaceId;

        private bool _isRefreshing;
        private bool _isBusy;
        private string _isBusyContent;

        /// <summary>
        /// Drives both ButtonHighlightColor and ButtonLabel, which is why its setter raises change
        /// notices for them too.
        /// </summary>
        private bool _isAVOn;
        /// <summary>
        /// Volume as last read from the service; Refresh compares it with _volume to decide whether
        /// a slider change must be sent. For example, if the last read was 25 and the user moves
        /// the slider to 40, the next Refresh sends 40 before reloading.
        /// </summary>
        private float _lastVolume;
        private float _volume;

        private SpaceSceneModel _selectedSource;

        private Command _reportFaultCommand;
        
        private Command _switchCommand;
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

        public bool IsAVOn
        {
            get => _isAVOn;
            set
            {
                SetProperty(ref _isAVOn, value);
                OnPropertyChanged(nameof(ButtonHighlightColor));
                OnPropertyChanged(nameof(ButtonLabel));
            }
        }

        public float Volume
        {
            get => _volume;
            set => SetProperty(ref _volume, value);
        }

        public SpaceSceneModel SelectedSource
        {
            get => _selectedSource;
            set => SetProperty(ref _selectedSource, value);
        }

        public ObservableCollection<SpaceSceneModel> Sources { get; set; } = new ObservableCollection<SpaceSceneModel>();

        public Color ButtonHighlightColor => IsAVOn ? App.GetThemeColor("ui-success") : App.GetThemeColor("ui-text-alternate");

        /// <summary>
        /// Fills the on or off format text with the selected source's name, or with an empty string
        /// when no source is selected.
        /// </summary>
        public string ButtonLabel => string.Format(IsAVOn ? AppResources.AVControl_PowerOn : AppResources.AVControl_PowerOff, SelectedSource?.Name ?? "");


        public Command ReportFaultCommand => _reportFaultCommand ?? (_reportFaultCommand = new Command(async () =>
        {
            await App.Navigate($"faults?sp={SpaceId}", true);
        }));
        
        public Command SwitchCommand => _switchCommand ?? (_switchCommand = new Command(async () =>
        {
            if (IsBusy) return;
            
            IsBusyContent = AppResources.SpaceCatering_BusyClearing;
            IsBusy = true;
            IsRefreshing = true;

            // Flips the state before the call so the button updates at once; the new value decides
            // what is sent, 1 for on and 0 for off.
            IsAVOn = !IsAVOn;

            var response = await IBSSAPIService.UpdateAVDispValue(NodeId, SpaceId, IsAVOn ? 1 : 0);
            if (!response.IsSuccessful)
            {
                // On failure the flip is undone, so an off display that fails to turn on shows off
                // again.
                IsAVOn = !IsAVOn;
                await App.HandleError(response, PopupType.Warning);
            }

            IsRefreshing = false;
            IsBusy = false;
        }));

        public Command SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new Command(async () =>
        {
            if (IsBusy) return;
            
            IsBusyContent = AppResources.AVControl_Busy;
            IsBusy = true;
            IsRefreshing = true;

            // With no source chosen, nothing is sent and the busy flags are simply cleared.
            if (SelectedSource != null)
            {
                // Value must hold an integer string, since int.Parse throws otherwise.
                var response = await IBSSAPIService.UpdateAVSourceValue(NodeId, SpaceId, int.Parse(SelectedSource.Value));
                if (response.IsSuccessful)
                {
                    var avinfoResponse = await IBSSAPIService.GetRoomAVInfoAsync(NodeId, SpaceId);
                    if (avinfoResponse.IsSuccessful)
                    {
                        var avinfo = avinfoResponse.Model;
                        IsAVOn = avinfo.Space_AV_Disp_Value > 0;
                        _volume = avinfo.Space_AV_Vol_Value;
                        // Fields are set directly and notified afterwards; if the reported source
                        // matches no entry in Sources, the selection becomes null.
                        _selectedSource = Sources.FirstOrDefault(s => s.Value == avinfo.Space_AV_Source_Value.ToString());
                        OnPropertyChanged(nameof(Volume));
                        OnPropertyChanged(nameof(SelectedSource));
                    }
                    else
                        await App.HandleError(avinfoResponse, PopupType.Warning);
                }
                else
                    await App.HandleError(response, PopupType.Warning);
            }

            IsRefreshing = false;
            IsBusy = false;
        }));

        /* Constructor */

        public RoomAVViewModel(int nodeid, string spaceId, SpaceSceneEnvelopeModel scenes)
        {
            _nodeId = nodeid;
            _spaceId = spaceId;
            if (scenes != null)
            {
                foreach (var c in scenes.Scenes) Sources.Add(c);
            }

            // Starts on the first scene, or null when scenes is null or empty, which makes the
            // first Refresh show the busy overlay.
            SelectedSource = Sources.FirstOrDefault();
        }

        public async Task Refresh()
        {
            if (IsBusy || IsRefreshing) return;

            // Only a first load, with nothing selected yet, gets the full busy message; later
            // refreshes just set IsRefreshing.
            if (SelectedSource == null)
            {
                IsBusy = true;
                IsBusyContent = AppResources.Busy_GettingLatestInfo;
            }

            IsRefreshing = true;

            // Any volume set through the Volume property since the last read is sent before
            // reloading, so the reload does not overwrite it.
            if (_lastVolume != _volume)
                await IBSSAPIService.UpdateAVVolumeValue(NodeId, SpaceId, _volume);
                
            var response = await IBSSAPIService.GetRoomAVInfoAsync(NodeId, SpaceId);
            if (response.IsSuccessful)
            {
                var avinfo = response.Model;
                IsAVOn = avinfo.Space_AV_Disp_Value > 0;
                _volume = avinfo.Space_AV_Vol_Value;
                // Resetting the baseline here means the next Refresh sends volume only if it
                // changes again.
                _lastVolume = _volume;
                _selectedSource = Sources.FirstOrDefault(s => s.Value == avinfo.Space_AV_Source_Value.ToString());
                OnPropertyChanged(nameof(Volume));
                OnPropertyChanged(nameof(SelectedSource));
            }
            else
                await App.HandleError(response, PopupType.Warning);
            
            IsRefreshing = false;
            IsBusy = false;
        }
    }
}
