/*
 * Copies one visit's values out of a VisitModel into editable properties, splitting the local
 * start and end into Visit_Date, StartTimeSpan and EndTimeSpan. ToModel rebuilds a VisitModel from
 * the form in UTC. UpdateAsync sends that model, registering the visit when it has no id and
 * updating it otherwise. Cancel, check-in, check-out, approve and deny all go through ActAsync,
 * which calls the given service method with the building id and visit id and then reads the visit
 * back. Load is the one place that replaces the model and resets the form. Each success raises
 * VisitChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Languages;
using SelroVik.Pages.Popups;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Visitors
{
    /// <summary>
    /// One visit of the selected building: a row of the visitor lists, the amend and register form and the
    /// check-in page. The form's values are edited here and sent with UpdateCommand; a visit without an id
    /// is registered by it.
    /// </summary>
    public class VisitorViewModel : ReactiveViewModel
    {
        /// <summary>
        /// These values are matched against the model's Visit_Status in StateColor.
        /// </summary>
        public const string StatusAwaitingApproval = "Awaiting approval";
        public const string StatusApproved = "Approved";
        public const string StatusCheckedIn = "Checked in";
        public const string StatusCancelled = "Cancelled";
        public const string StatusDenied = "Denied";

        /// <summary>
        /// Raised when a visit has been registered or has changed on the server, so the lists show it anew.
        /// </summary>
        public static event EventHandler<VisitorViewModel> VisitChanged;

        /// <summary>
        /// The last loaded visit. Read-only properties come from it, while edited fields live on
        /// this object until ToModel copies them out.
        /// </summary>
        private VisitModel _model;

        /// <summary>
        /// model may be null (a new visit); arrivalLocations are the places the form offers besides the visit's own.
        /// </summary>
        public VisitorViewModel(VisitModel model, IEnumerable<string> arrivalLocations = null)
        {
            // Load must run first because it sets ArrivalLocation, which is added to the choices
            // below.
            Load(model ?? new VisitModel());
            // For example, ["Reception", "Gate"] with the visit's own "Gate" gives ["Reception",
            // "Gate"]; null or empty entries are dropped.
            AvailableArrivalLocations = (arrivalLocations ?? Enumerable.Empty<string>())
                .Concat(new[] { ArrivalLocation })
                .Where(l => !string.IsNullOrEmpty(l))
                .Distinct()
                .ToList();

            UpdateCommand = ReactiveCommand.CreateFromTask(UpdateAsync);
            CancelCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Only cancelling goes back to the list, and only on success; check-in and
                // check-out stay on the page.
                if (await ActAsync(IBSSAPIService.CancelVisitorAsync))
                    await Shell.Current.Navigation.PopToRootAsync();
            });
            CheckInCommand = ReactiveCommand.CreateFromTask(async () => { await ActAsync(IBSSAPIService.CheckInVisitorAsync); });
            CheckOutCommand = ReactiveCommand.CreateFromTask(async () => { await ActAsync(IBSSAPIService.CheckOutVisitorAsync); });
        }

        public string Visit_Id => _model.Visit_Id;
        public string Visit_Host_Name => _model.Visit_Host_Name;
        public string Booking_Name => _model.Booking_Name;
        public bool Visit_IsCheckedIn => _model.Visit_IsCheckedIn;
        /// <summary>
        /// Built from the status captured at load time, so it changes only when Load runs again.
        /// </summary>
        public LocalizedString Visit_Status { get; private set; }

        [Reactive] public string Visitor_First_Name { get; set; }
        [Reactive] public string Visitor_Last_Name { get; set; }
        [Reactive] public string Visitor_Company { get; set; }
        [Reactive] public string Visitor_Email { get; set; }
        [Reactive] public string Visit_Approval_Comments { get; set; }
        [Reactive] public string ArrivalLocation { get; set; }

        /// <summary>
        /// The day of the visit and its arrival and departure times, in local time.
        /// </summary>
        [Reactive] public DateTime Visit_Date { get; set; }
        [Reactive] public TimeSpan StartTimeSpan { get; set; }
        [Reactive] public TimeSpan EndTimeSpan { get; set; }

        public List<string> AvailableArrivalLocations { get; }

        /// <summary>
        /// Read from the model rather than the edited fields, so it shows the saved name until the
        /// next Load. Trim removes the gap when one part is missing.
        /// </summary>
        public string Name => $"{_model.Visitor_First_Name} {_model.Visitor_Last_Name}".Trim();

        /// <summary>
        /// What the visit is for: the booking it belongs to.
        /// </summary>
        public string Reason => Booking_Name;

        public DateTime IntendingToArriveOn => _model.Visit_Start_Date.ToLocalTime();
        public string VisitStartDate => IntendingToArriveOn.ToString("ddd dd MMM yyyy");
        /// <summary>
        /// The end is shown as a time only, e.g. "09:00 - 10:00", even if it falls on another day.
        /// </summary>
        public string VisitStartTime => $"{IntendingToArriveOn:HH:mm} - {_model.Visit_End_Date.ToLocalTime():HH:mm}";

        public Color StateColor
        {
            get
            {
                // A null or unrecognised status falls through to MidTone.
                switch (_model.Visit_Status)
                {
                    case StatusApproved:
                        return App.GetThemeColor("Success");
                    case StatusAwaitingApproval:
                        return App.GetThemeColor("Warn");
                    case StatusCheckedIn:
                        return App.GetThemeColor("Accent");
                    case StatusCancelled:
                    case StatusDenied:
                        return App.GetThemeColor("Error");
                    default:
                        return App.GetThemeColor("MidTone");
                }
            }
        }

        [Reactive] public bool IsBusy { get; set; }
        public string BusyContent => AppResources.Visitors_BusyUpdate;

        public ReactiveCommand<Unit, Unit> UpdateCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelCommand { get; }
        public ReactiveCommand<Unit, Unit> CheckInCommand { get; }
        public ReactiveCommand<Unit, Unit> CheckOutCommand { get; }

        /// <summary>
        /// Returns true only when the server accepts the action.
        /// </summary>
        public Task<bool> ApproveAsync() => ActAsync(IBSSAPIService.ApproveVisitorAsync);

        public Task<bool> DenyAsync() => ActAsync(IBSSAPIService.DenyVisitorAsync);

        private void Load(VisitModel model)
        {
            _model = model;
            var status = model.Visit_Status;
            // The status is copied into a local so the lambda keeps this load's value.
            Visit_Status = new LocalizedString(() => Localization.GetLocalizedString(status));
            Visitor_First_Name = model.Visitor_First_Name;
            Visitor_Last_Name = model.Visitor_Last_Name;
            Visitor_Company = model.Visitor_Company;
            Visitor_Email = model.Visitor_Email;
            Visit_Approval_Comments = model.Visit_Approval_Comments;
            ArrivalLocation = model.Visit_Arrival_Location;
            // A new visit starts today, from the next hour for an hour.
            var start = model.Visit_Id == null ? DateTime.Now.Date.AddHours(DateTime.Now.Hour + 1) : model.Visit_Start_Date.ToLocalTime();
            // At 14:20 a new visit runs 15:00–16:00 today. At 23:20, the date plus 24 hours is
            // tomorrow at 00:00, so Visit_Date becomes tomorrow.
            var end = model.Visit_Id == null ? start.AddHours(1) : model.Visit_End_Date.ToLocalTime();
            Visit_Date = start.Date;
            StartTimeSpan = start.TimeOfDay;
            EndTimeSpan = end.TimeOfDay;
            // An empty name marks every property as changed, which covers computed ones such as
            // Name and StateColor.
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// The visit with the form's values.
        /// </summary>
        private VisitModel ToModel()
        {
            // Fields the form does not edit (id, node, host, status, check-in, booking) are
            // carried over from the last model. The date and times are joined and converted to
            // UTC. An EndTimeSpan earlier than StartTimeSpan gives an end before the start on the
            // same day.
            return new VisitModel
            {
                Visit_Id = _model.Visit_Id,
                Node_Id = _model.Node_Id,
                Visitor_First_Name = Visitor_First_Name,
                Visitor_Last_Name = Visitor_Last_Name,
                Visitor_Email = Visitor_Email,
                Visitor_Company = Visitor_Company,
                Visit_Host_Name = _model.Visit_Host_Name,
                Visit_Host_Email = _model.Visit_Host_Email,
                Visit_Start_Date = Visit_Date.Date.Add(StartTimeSpan).ToUniversalTime(),
                Visit_End_Date = Visit_Date.Date.Add(EndTimeSpan).ToUniversalTime(),
                Visit_Status = _model.Visit_Status,
                Visit_IsCheckedIn = _model.Visit_IsCheckedIn,
                Visit_Approval_Comments = Visit_Approval_Comments,
                Booking_Name = _model.Booking_Name,
                Visit_Arrival_Location = ArrivalLocation
            };
        }

        /// <summary>
        /// Sends the form: registers a new visit or amends this one, then goes back to the list.
        /// </summary>
        private async Task UpdateAsync()
        {
            IsBusy = true;
            try
            {
                var visit = ToModel();
                // A null or empty Visit_Id means the visit is new and is registered; otherwise it
                // is amended.
                var response = string.IsNullOrEmpty(Visit_Id)
                    ? await IBSSAPIService.RegisterVisitorAsync(App.LastSelectedBuildingId, visit)
                    : await IBSSAPIService.UpdateVisitorAsync(App.LastSelectedBuildingId, visit);
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    return;
                }
                // If the server returns no model, the sent one is loaded, so the form keeps what
                // was entered.
                Load(response.Model ?? visit);
                VisitChanged?.Invoke(this, this);
            }
            finally
            {
                IsBusy = false;
            }
            // The failure path returns inside the try, so navigation happens only after a
            // successful send.
            await Shell.Current.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Runs an action on the visit, then reads the visit again so it shows its new state.
        /// </summary>
        private async Task<bool> ActAsync(Func<int, string, Task<ResponseModel>> action)
        {
            IsBusy = true;
            try
            {
                // The building id comes from App.LastSelectedBuildingId, not from the visit.
                var response = await action(App.LastSelectedBuildingId, Visit_Id);
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    return false;
                }
                var visit = await IBSSAPIService.GetVisitorAsync(App.LastSelectedBuildingId, Visit_Id);
                // If reading the visit back fails, the old state stays shown, but the action still
                // counts as done: the event is raised and true is returned.
                if (visit.IsSuccessful && visit.Model != null)
                    Load(visit.Model);
                VisitChanged?.Invoke(this, this);
                return true;
            }
            finally
            {
                // Reset on every path, including an exception from the service call.
                IsBusy = false;
            }
        }
    }
}
