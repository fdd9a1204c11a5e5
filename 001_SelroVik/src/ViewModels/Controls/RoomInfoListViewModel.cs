/*
 * Loads the information entries for one space and shows them as a list of RoomInfoViewModel items,
 * with a command that opens a detail page for a chosen entry. Refresh fetches the entries by node
 * and space id, replaces the list contents and raises a warning popup on failure. IsBusy and
 * IsRefreshing are both held for the whole fetch, and a Refresh called while either is set returns
 * at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Workspace.Controls;
using ZallaRa;
using ZallaRa.Enum;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using ZallaRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.ViewModels.Controls
{
    public class RoomInfoListViewModel : BaseViewModel
    {
        #region Private Members

        /// <summary>
        /// Starts out holding the loading text, since nothing else in this class assigns it.
        /// </summary>
        private string _isBusyContent = AppResources.Busy_GettingLatestInfo;
        private string _spaceId;
        private int _nodeId;

        private bool _isBusy;
        private bool _isRefreshing;

        Command _refreshCommand;
        Command _showRoomInfoDetailCommand;

        #endregion

        #region Read-Only Properties

        public string SpaceId => _spaceId;

        public int NodeId => _nodeId;

        #endregion

        #region Public Properties

        public ObservableCollection<RoomInfoViewModel> RoomInfoItems { get; set; } = new ObservableCollection<RoomInfoViewModel>();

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

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// Both commands are built on first access and cached in their fields, so bindings always
        /// get the same instance.
        /// </summary>
        public Command RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(async () => await Refresh()));

        /// <summary>
        /// The command parameter is cast to RoomInfoViewModel; a parameter of any other type
        /// reaches the page as null.
        /// </summary>
        public Command ShowRoomInfoDetailCommand => _showRoomInfoDetailCommand ?? (_showRoomInfoDetailCommand = new Command(async (item) => await Shell.Current.Navigation.PushAsync(new RoomInfoDetailPage(item as RoomInfoViewModel))));

        #endregion

        #region Constructor

        public RoomInfoListViewModel(int nodeid, string spaceId)
        {
            _spaceId = spaceId;
            _nodeId = nodeid;
        }

        #endregion

        #region Methods

        public async Task Refresh()
        {
            if (IsRefreshing || IsBusy)
                return;

            IsBusy = true;
            IsRefreshing = true;

            // Cleared before the request is sent, so a failed or empty response leaves the list
            // empty rather than showing stale entries.
            RoomInfoItems.Clear();

            

            var response = await IBSSAPIService.GetSpaceInfoAsync(NodeId, SpaceId);

            if (response.IsSuccessful)
            {
                //Display that data
                var info = response.Model;

                if (info != null && info.Any())
                {
                    // One view model is built per returned entry, in the order the API returns
                    // them.
                    foreach (var i in info)
                        RoomInfoItems.Add(new RoomInfoViewModel(i));
                }
            }
            else
                await App.HandleError(response, PopupType.Warning);

            IsRefreshing = false;
            IsBusy = false;
        }

        #endregion
    }
}
