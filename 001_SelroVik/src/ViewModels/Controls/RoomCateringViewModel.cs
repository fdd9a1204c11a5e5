/*
 * Backs a catering order screen for one booked space, from loading the menu to placing, changing
 * or cancelling the order. Refresh fills RoomServiceItems, and DynamicData pipelines set on that
 * collection in the constructor keep the item count, price and summary text current as each item's
 * OrderNum changes. Refresh sets the update-or-new flag, cost code, service times and notes, which
 * Order later sends, so Refresh must run before Order. A one-minute timer counts down to the
 * pre-booking cut-off until Dispose stops it.
 */
using DynamicData;
using DynamicData.Binding;
using SelroVik.ViewModels.Bookings.Popups;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Spaces;
using SelroVik.ViewModels.Tasks;
using SelroVik.Helpers;
using ZallaRa.Enum;
using ZallaRa.Extensions;
using ZallaRa.Helpers;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using CateringCostCodePopup = SelroVik.Pages.Popups.CateringCostCodePopup;
using PopupType = SelroVik.Pages.Popups.PopupType;
using RoomCateringDetailPage = SelroVik.Pages.Workspace.Controls.RoomCateringDetailPage;

namespace SelroVik.ViewModels.Controls
{
    public class RoomCateringViewModel : ReactiveViewModel, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Node and space identifiers passed through to the clear-room and new-order API calls.
        /// </summary>
        private readonly int _nodeId;
        private readonly string _spaceId;
        /// <summary>
        /// Set by Refresh when the booking already has a catering task; Order then updates that
        /// task instead of requesting a new one.
        /// </summary>
        private bool _isUpdate;
        /// <summary>
        /// Makes the cost-code popup at the end of Refresh appear only on the first completed
        /// refresh.
        /// </summary>
        private bool _firstRun = true;

        #endregion

        #region Public Properties

        [Reactive] public bool IsRefreshing { get; set; }
        [Reactive] public bool IsBusy { get; set; }
        [Reactive] public bool IsPreBook { get; set; }

        [ObservableAsProperty] public bool IsBookingPanelVisible { get; }
        public bool IsCancelVisible { get; }

        [Reactive] public string IsBusyContent { get; set; }
        [Reactive] public int SectionIndex { get; set; }

        public SpaceAppointment Booking { get; }

        [ObservableAsProperty] public float TotalOrderPrice { get; }
        [ObservableAsProperty] public int TotalOrderCount { get; }
        [ObservableAsProperty] public string TotalOrderText { get; }

        /// <summary>
        /// Builds a new collection on every read. If SectionIndex has no matching section (too
        /// large, negative, or no items), ElementAtOrDefault returns null and every item is shown;
        /// otherwise only items of that section appear.
        /// </summary>
        public ObservableCollection<RoomCateringItemViewModel> FilteredCateringItems => new ObservableCollection<RoomCateringItemViewModel>(RoomServiceItems.Where(c => Sections.ElementAtOrDefault(SectionIndex) is null || c.Space_Catering_Section.Equals(Sections.ElementAtOrDefault(SectionIndex))));
        public ObservableCollection<RoomCateringItemViewModel> RoomServiceItems { get; } = new ObservableCollection<RoomCateringItemViewModel>();
        /// <summary>
        /// Distinct section names in the order they first appear in RoomServiceItems; SectionIndex
        /// indexes this list.
        /// </summary>
        public ObservableCollection<string> Sections => new ObservableCollection<string>(RoomServiceItems.Select(c => c.Space_Catering_Section).Distinct());

        public ReactiveCommand<RoomCateringItemViewModel, Unit> ShowDetailCommand { get; }
        public ReactiveCommand<Unit, Unit> RefreshCommand { get; }
        public ReactiveCommand<Unit, Unit> ClearRoomCommand { get; }
        public ReactiveCommand<Unit, Unit> ConfirmOrderCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelOrderCommand { get; }

        [ObservableAsProperty] public string CutOffTime { get; }
        public bool IsCostCodeRequired { get; private set; }

        #endregion

        #region Constructors

        public RoomCateringViewModel(int nodeid, string spaceId, SpaceAppointment booking)
        {
            _nodeId = nodeid;
            _spaceId = spaceId;
            // Compares the booking start with the device's local clock.
            IsPreBook = booking.StartTime > DateTime.Now;
            Booking = booking;
            BuildingViewModel building = Services.BuildingService.Instance.SelectedBuilding;
            // The building's time zone and DST values are kept so Refresh can convert task times
            // into building time and back.
            _tz = building.TimeZone;
            _dst = building.TimeZoneDST;

            string currency = building.CateringCurrency;

            IsCancelVisible = booking?.CateringTask != null;

            // Only non-negative indexes trigger a refresh of the filtered list.
            this.WhenAnyValue(x => x.SectionIndex).Where(x => x >= 0).Subscribe(x => RaisePropertyChanged(nameof(FilteredCateringItems)));
            this.WhenAnyValue(x => x.Booking).Select(x => x is not null).ToPropertyEx(this, x => x.IsBookingPanelVisible);

            // AutoRefresh re-runs the query whenever any item's OrderNum changes, not only when
            // items are added or removed, so the totals follow quantity edits.
            RoomServiceItems.ToObservableChangeSet().AutoRefresh(x => x.OrderNum).QueryWhenChanged(x => x.Sum(a => a.OrderNum)).ToPropertyEx(this, x => x.TotalOrderCount);
            RoomServiceItems.ToObservableChangeSet().AutoRefresh(x => x.OrderNum).QueryWhenChanged(x => x.Sum(a => a.OrderNum * a.Space_Catering_Cost)).ToPropertyEx(this, x => x.TotalOrderPrice);
            // For 3 items costing 12.5 in total with currency "€", the text reads "3 items /
            // €12.50".
            this.WhenAnyValue(x => x.TotalOrderCount, x => x.TotalOrderPrice, (count, price) => $"{count} items / {currency}{price:F2}").ToPropertyEx(this, x => x.TotalOrderText);

            int cutOff = building.PreBookCatDays;
            TimeSpan cutOffTime = building.PreBookCatTime;
            // Cut-off is PreBookCatDays before the booking's start date, at PreBookCatTime. With 1
            // day and 16:00, a booking starting at 14:00 gets a cut-off of 16:00 the day before.
            DateTime cutOffDateTime = booking.StartTime.Date.AddDays(-cutOff).Add(cutOffTime);

            ShowDetailCommand = ReactiveCommand.CreateFromTask<RoomCateringItemViewModel>(ShowDetail);
            RefreshCommand = ReactiveCommand.CreateFromTask(Refresh);
            ClearRoomCommand = ReactiveCommand.CreateFromTask(ClearRoom);
            // The order command can only execute while at least one item has a quantity above
            // zero.
            ConfirmOrderCommand = ReactiveCommand.CreateFromTask(Order, this.WhenAnyValue(x => x.TotalOrderCount).Select(x => x > 0));
            CancelOrderCommand = ReactiveCommand.CreateFromTask(Cancel);

            // Fires at once and then every minute, recomputing the remaining time from the current
            // clock; the result is marshalled to the main thread before it updates CutOffTime.
            _timer = Observable.Timer(TimeSpan.Zero, TimeSpan.FromMinutes(1))
                               .Select(_ => (cutOffDateTime - DateTime.Now).ToStringDuration())
                               .ObserveOn(RxApp.MainThreadScheduler)
                               .ToPropertyEx(this, x => x.CutOffTime);
        }

        #endregion

        #region Command Handlers

        private Task ShowDetail(RoomCateringItemViewModel item)
        {
            return Shell.Current.Navigation.PushAsync(new RoomCateringDetailPage(item));
        }

        /// <summary>
        /// Reloads the menu and restores quantities in this order: menu from the API, cost-code
        /// requirement, existing task details, quantities parsed from the task description, then
        /// quantities the user had already entered, so user entries win over the stored task.
        /// Re-entry is ignored while a refresh is running.
        /// </summary>
        public async Task Refresh()
        {
            if (IsRefreshing)
            {
                return;
            }

            IsRefreshing = true;
            IsBusy = true;
            try
            {
            // Snapshot of the current items, taken before clearing, so entered quantities can be
            // copied onto the reloaded items further down.
            List<RoomCateringItemViewModel> items = RoomServiceItems.ToList();
            RoomServiceItems.Clear();
            // Without the view right the menu stays empty, but the rest of the method still runs.
            if (AppRights.CheckRight(SpaceCateringMenuRights.ViewCateringMenu))
            {
                ResponseModel<List<RoomServiceModel>> response = await IBSSAPIService.GetSpaceCateringMenuAsync(App.LastSelectedBuildingId);
                List<RoomServiceModel> service = response.Model;
                if (response.IsSuccessful)
                {
                    if (service != null && service.Any())
                    {
                        foreach (RoomServiceModel s in service)
                        {
                            RoomServiceItems.Add(new RoomCateringItemViewModel(s));
                        }
                    }
                }
                else
                {
                    await App.HandleError(response, PopupType.Warning);
                }
            }

            string spaceType = Booking?.Space?.SpaceTypeRaw;
            if (spaceType is not null)
            {
                ResponseModel<List<TaskTypeModel>> defaultCateringTaskResponse = await IBSSAPIService.GetSpaceCateringDefaultTasksAsync(App.LastSelectedBuildingId, spaceType);
                if (defaultCateringTaskResponse.IsSuccessful && defaultCateringTaskResponse.Model is not null)
                {
                    // Only the first default task for the space type decides whether a cost code
                    // is required; with no task, the previous value stays.
                    TaskTypeModel task = defaultCateringTaskResponse.Model.FirstOrDefault();
                    if (task is not null)
                        IsCostCodeRequired = task.Task_Type_Requires_Cost_Code > 0;
                }
            }

            // check if edit
            TaskViewModel cateringTask = Booking?.CateringTask;
            _isUpdate = cateringTask != null;
            // Task details are copied only while no cost code is held yet, so later refreshes
            // don't overwrite values chosen in the popup.
            if (cateringTask != null && string.IsNullOrEmpty(_costCode))
            {
                _costCode = cateringTask.Task_Cost_Code;
                _cateringServiceTime = cateringTask.Catering_Service_Time.ToTimeZone(_tz, _dst);
                _cateringClearingTime = cateringTask.Catering_Clearing_Time.ToTimeZone(_tz, _dst);
                _notes = cateringTask.Catering_Notes;
            }

            string taskDescription = cateringTask?.Task_Description;
            if (!string.IsNullOrEmpty(taskDescription))
            {
                // Each row of the description is matched by title; rows with no parsable quantity
                // or no matching menu item are skipped.
                string[] splitRows = taskDescription.Split(new[] { ",\n" }, StringSplitOptions.None);
                foreach (string row in splitRows)
                {
                    if (string.IsNullOrEmpty(row))
                    {
                        continue;
                    }

                    // The name is taken from character 6 up to ", Qty: " and the quantity is
                    // everything after " Qty: ". For a row "xxxxxxTea, Qty: 2" this gives "Tea"
                    // and 2.
                    var itemName = row.Substring(6, row.IndexOf(", Qty: ") - 6);
                    var qty = row.Substring(row.IndexOf(" Qty: ") + 6);
                    if (!int.TryParse(qty, out int q))
                    {
                        continue;
                    }

                    RoomCateringItemViewModel item = RoomServiceItems.FirstOrDefault(i => i.Space_Catering_Title.Equals(itemName));
                    if (item != null)
                        item.OrderNum = q;
                }
            }

            //Patch 3960 and 3937
            foreach (RoomCateringItemViewModel item in items)
            {
                // Restores earlier non-zero quantities by catering id; items no longer on the menu
                // are dropped.
                if (item.OrderNum == 0)
                {
                    continue;
                }

                RoomCateringItemViewModel newItem = RoomServiceItems.FirstOrDefault(x => x.Space_Catering_Id == item.Space_Catering_Id);
                if (newItem is null)
                {
                    continue;
                }

                newItem.OrderNum = item.OrderNum;
            }

            items.Clear();
            // Both are computed properties, so the view needs explicit notifications after the
            // collection is rebuilt.
            RaisePropertyChanged(nameof(FilteredCateringItems));
            RaisePropertyChanged(nameof(Sections));

            if (_firstRun)
            {
                _firstRun = false;
                // Seeds the popup with the existing task's notes, cost code and times, if any;
                // MinValue means no time was loaded.
                var costCodeVm = new CateringCostCodeViewModel(Booking, IsCostCodeRequired)
                {
                    Notes = _notes,
                    CustomCostCode = _costCode
                };
                if (_cateringServiceTime != DateTime.MinValue)
                    costCodeVm.StartTimeSpan = _cateringServiceTime.TimeOfDay;
                if (_cateringClearingTime != DateTime.MinValue)
                    costCodeVm.EndTimeSpan = _cateringClearingTime.TimeOfDay;

                var popup = new CateringCostCodePopup(costCodeVm);
                popup.Show(false);
                // Polls every 100 ms until the popup closes, so the values below are read only
                // after the user has finished.
                while (popup.IsOpen)
                {
                    await Task.Delay(100);
                }
                // A cost code picked from the list takes precedence over a typed one. Times are
                // placed on the booking's start date and converted back from building time.
                _costCode = costCodeVm.SelectedCostCode?.Cost_Code ?? costCodeVm.CustomCostCode;
                _cateringServiceTime = Booking.StartDate.Add(costCodeVm.StartTimeSpan).FromTimeZone(_tz, _dst);
                _cateringClearingTime = Booking.StartDate.Add(costCodeVm.EndTimeSpan).FromTimeZone(_tz, _dst);
                _notes = costCodeVm.Notes;
            }
            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
            }
        }

        private async Task ClearRoom()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusyContent = AppResources.SpaceCatering_BusyClearing;
            IsBusy = true;
            // Id becomes null if it is not a string.
            string bookingId = Booking.Id as string;
            await IBSSAPIService.RequestClearRoomAsync(_nodeId, _spaceId, bookingId);
            IsBusy = false;
        }

        private async Task Order()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusyContent = AppResources.SpaceCatering_BusyOrdering;
            IsBusy = true;
            // Maps each item title with a positive quantity to its count. Dictionary.Add throws if
            // two items share a title.
            var order = new Dictionary<string, int>();
            foreach (RoomCateringItemViewModel c in RoomServiceItems)
            {
                if (c.OrderNum > 0)
                    order.Add(c.Space_Catering_Title, c.OrderNum);
            }

            string bookingId = Booking.Id as string;
            ResponseModel response;
            // The update path uses the existing task id; the new-order path also sends the booking
            // start in UTC and the booking id. Both send the attendee count plus one.
            if (_isUpdate)
            {
                // update booking catering
                response = await IBSSAPIService.UpdateCateringAsync(_nodeId,
                           Booking.CateringTask.Task_Id,
                           order,
                           _cateringServiceTime,
                           _cateringClearingTime,
                           Booking.Attendees.Count + 1,
                           _notes,
                           _costCode);
            }
            else
            {
                // order a new catering
                response = await IBSSAPIService.RequestCateringAsync(_nodeId,
                           _spaceId,
                           order,
                           Booking.StartTime.ToUniversalTime(),
                           bookingId,
                           _cateringServiceTime,
                           _cateringClearingTime,
                           Booking.Attendees.Count + 1,
                           _notes,
                           _costCode);
            }

            if (response.IsSuccessful)
            {
                // On success navigates to the booking's page; IsBusy is cleared only after the
                // navigation or error handling completes.
                await App.Navigate($"//bookings/booking?id={bookingId}", useAbsolute: true);
            }
            else
            {
                await App.HandleError(response, PopupType.Warning);
            }

            IsBusy = false;
        }

        private async Task Cancel()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            IsBusyContent = AppResources.SpaceCatering_BusyCancelingOrder;

            // Without a catering task nothing is sent and the busy flag is simply reset.
            int? taskId = Booking?.CateringTask?.Task_Id;
            if (taskId != null)
            {
                var response = await IBSSAPIService.CancelTaskAsync(_nodeId, taskId.Value);
                if (response.IsSuccessful)
                    await App.Navigate($"//bookings/booking?id={Booking.CateringTask.BookingId}", useAbsolute: true);
                else
                    await App.HandleError(response, PopupType.Warning);
            }

            IsBusy = false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stops the countdown timer; the DynamicData subscriptions set up in the constructor are
        /// not disposed here.
        /// </summary>
        public void Dispose()
        {
            _timer?.Dispose();
        }

        #endregion

        #region Private Fields

        private readonly IDisposable _timer;
        private readonly string _tz;
        private readonly int _dst;
        private string _costCode;
        private DateTime _cateringServiceTime;
        private DateTime _cateringClearingTime;

        private string _notes;

        #endregion
    }
}
