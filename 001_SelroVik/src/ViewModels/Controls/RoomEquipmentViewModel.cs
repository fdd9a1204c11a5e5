/*
 * Shows the equipment of one type for a space booking in two lists: items free during the
 * booking's time window, and items already booked against it. The user can add or cancel an item.
 * Refresh rebuilds both lists from the API, and AddItem and Cancel each send one change and then
 * call Refresh on success so the lists match the server. IsBusy guards adding and cancelling, and
 * IsRefreshing guards Refresh, so a second call made while one runs returns without doing
 * anything. The booking passed to the constructor supplies the id and the start and end times for
 * each request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.Pages.Popups;
using SelroVik.Services;
using SelroVik.ViewModels.Spaces;
using ZallaRa;
using ZallaRa.Enum;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.ViewModels.Controls
{
    public class RoomEquipmentViewModel : ReactiveViewModel
    {
        #region Private Members

        readonly bool _isExcess;
        readonly bool _isTimesheets;

        bool _isRefreshing;
        bool _isBusy;
        string _isBusyContent;
        int _sectionIndex;
        RoomEquipmentItemViewModel _selectedEquipment;

        #endregion

        #region Read-Only Properties

        /// <summary>
        /// Passed to the add and cancel requests, while Refresh looks up the building through
        /// App.LastSelectedBuildingId instead.
        /// </summary>
        int _nodeId { get; }

        public string EquipType { get; }
        public SpaceAppointment Booking { get; }

        /// <summary>
        /// The order matters: index 0 is the available list and index 1 the booked list, which is
        /// what IsAvailableSelected tests through SectionIndex.
        /// </summary>
        public ObservableCollection<string> Sections { get; } = new ObservableCollection<string>(new List<string> { AppResources.SpaceEquipment_Available, AppResources.SpaceEquipment_Booked });

        public ObservableCollection<RoomEquipmentItemViewModel> AvailableItems { get; } = new ObservableCollection<RoomEquipmentItemViewModel>();

        public ObservableCollection<RoomEquipmentItemViewModel> BookedItems { get; } = new ObservableCollection<RoomEquipmentItemViewModel>();

        #endregion

        #region Commands

        public ReactiveCommand<Unit, Unit> RefreshCommand { get; }

        public ReactiveCommand<RoomEquipmentItemViewModel, Unit> AddItemCommand { get; }

        #endregion

        #region Public Properties

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => this.RaiseAndSetIfChanged(ref _isRefreshing, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        public string IsBusyContent
        {
            get => _isBusyContent;
            set => this.RaiseAndSetIfChanged(ref _isBusyContent, value);
        }

        public int SectionIndex
        {
            get => _sectionIndex;
            set => this.RaiseAndSetIfChanged(ref _sectionIndex, value);
        }

        /// <summary>
        /// True when a booking was given; Booking is set only in the constructor, so this value is
        /// fixed for the life of the view model.
        /// </summary>
        [ObservableAsProperty]
        public bool IsBookingPanelVisible { get; }

        [ObservableAsProperty]
        public bool IsAvailableSelected { get; }

        public RoomEquipmentItemViewModel SelectedEquipment
        {
            get => _selectedEquipment;
            set => this.RaiseAndSetIfChanged(ref _selectedEquipment, value);
        }

        #endregion

        public RoomEquipmentViewModel(int nodeid, string equipType, SpaceAppointment booking)
        {
            _nodeId = nodeid;
            EquipType = equipType;
            Booking = booking;

            this.WhenAnyValue(x => x.Booking)
                .Select(x => x != null)
                .ToPropertyEx(this, x => x.IsBookingPanelVisible);

            // SectionIndex 0 selects the first entry of Sections, the available list; any other
            // index counts as the booked list.
            this.WhenAnyValue(x => x.SectionIndex)
                .Select(x => x == 0)
                .ToPropertyEx(this, x => x.IsAvailableSelected);

            // AddItemCommand can execute only while an item is selected, although AddItem acts on
            // the command parameter rather than on SelectedEquipment.
            var validAddProperty = this.WhenAnyValue(x => x.SelectedEquipment)
            .Select(x => x != null);

            RefreshCommand = ReactiveCommand.CreateFromTask(Refresh);
            AddItemCommand = ReactiveCommand.CreateFromTask<RoomEquipmentItemViewModel>(AddItem, validAddProperty);
        }

        #region Methods

        /// <summary>
        /// Both lists are cleared before any request, so a failed request leaves its own list empty
        /// while the other list can still fill.
        /// </summary>
        public async Task Refresh()
        {
            if (IsRefreshing)
                return;

            IsRefreshing = true;

            AvailableItems.Clear();
            BookedItems.Clear();

            //First get available equipment list
            var availableResponse = await IBSSAPIService.GetAvailableEquipmentAsync(App.LastSelectedBuildingId, EquipType, Booking.StartTime.ToUniversalTime(), Booking.EndTime.ToUniversalTime());
            var availableEquipment = availableResponse.Model;

            // Booking times are sent in UTC. A successful response with a null or empty model just
            // leaves AvailableItems empty; only a failed response raises a warning popup.
            if (availableResponse.IsSuccessful)
            {
                if (availableEquipment != null && availableEquipment.Any())
                    foreach (var i in availableEquipment)
                        AvailableItems.Add(new RoomEquipmentItemViewModel(i));
            }
            else
                await App.HandleError(availableResponse, PopupType.Warning);

            //Get already booked parties if we have access
            if (AppRights.CheckRight(BookingPartyRights.EquipmentBlues))
            {
                // Runs only when the user holds the EquipmentBlues right; without it BookedItems
                // stays empty after every Refresh.
                var bookedPartiesResponse = await IBSSAPIService.GetBookedEquipmentAsync(App.LastSelectedBuildingId, Booking.Id as string);
                var bookedParties = bookedPartiesResponse.Model;

                if (bookedPartiesResponse.IsSuccessful)
                {
                    if (bookedParties != null && bookedParties.Any())
                    {
                        foreach (var b in bookedParties)
                        {
                            // Each booked party is resolved to equipment through the selected
                            // building by its resource id. Parties whose equipment is not found
                            // there, or whose type differs from EquipType, are dropped from the
                            // list.
                            var equipment = BuildingService.Instance.SelectedBuilding.GetEquipment(b.Booking_Resource_Id);
                            if (equipment != null && equipment.Equip_Type == EquipType)
                                BookedItems.Add(new RoomEquipmentItemViewModel(equipment));
                        }
                    }
                }
                else
                    await App.HandleError(bookedPartiesResponse, PopupType.Warning);
            }

            // Reset only at the end, so a Refresh called during any of the awaits above returns
            // early.
            IsRefreshing = false;
        }

        /// <summary>
        /// Sends the add request for the given item over the booking's window in UTC and reloads
        /// both lists on success. Refresh checks only IsRefreshing, so it still runs here even
        /// though IsBusy is set.
        /// </summary>
        public async Task AddItem(RoomEquipmentItemViewModel item)
        {
            if (IsBusy)
                return;

            IsBusyContent = AppResources.SpaceEquipment_AddingItem;
            IsBusy = true;

            var availableResponse = await IBSSAPIService.AddBookingEquipment(_nodeId, 
                                                                             Booking.Id as string,
                                                                             item.Equip_Id,
                                                                             Booking.StartTime.ToUniversalTime(),
                                                                             Booking.EndTime.ToUniversalTime());

            if (availableResponse.IsSuccessful)
                await Refresh(); 
            else
                await App.HandleError(availableResponse, PopupType.Warning);

            IsBusy = false;
        }

        /// <summary>
        /// Takes an equipment id directly rather than an item view model. It shares IsBusy with
        /// AddItem, so an add and a cancel cannot overlap, and success reloads both lists.
        /// </summary>
        public async Task Cancel(string equipId)
        {
            if (IsBusy)
                return;

            IsBusyContent = AppResources.SpaceEquipment_CancelingItem;
            IsBusy = true;

            var availableResponse = await IBSSAPIService.CancelBookingEquipment(_nodeId,
                                                                                Booking.Id as string,
                                                                                equipId);

            if (availableResponse.IsSuccessful)
                await Refresh();
            else
                await App.HandleError(availableResponse, PopupType.Warning);

            IsBusy = false;
        }

        #endregion
    }
}
