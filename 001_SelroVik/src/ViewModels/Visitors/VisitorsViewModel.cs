/*
 * Keeps the visitor lists for the last selected building: active visitors, and cancelled or denied
 * ones. RefreshAsync fills each list from the API's visitor call, passing the active flag. A list
 * is marked loaded only after its first successful read, and from then on every VisitChanged event
 * reads it again in the background. Approve and Deny leave the work to the visitor itself, and
 * amending pushes AmendVisitorPage on the Shell's navigation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Visitors;
using Xamarin.Forms;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels.Visitors
{
    /// <summary>
    /// The user's visitors in the selected building (MyVisitorsView, CancelledVisitorsView): the active ones, and
    /// those cancelled or denied. A visitor is approved, denied or opened to amend from here; a list once shown is
    /// read again whenever a visit changes.
    /// </summary>
    public class VisitorsViewModel : ReactiveViewModel
    {
        /// <summary>
        /// Set after a successful read of that list. They decide which lists a VisitChanged event
        /// reads again, so a list that was never shown is never fetched.
        /// </summary>
        private bool _activeLoaded;
        private bool _inactiveLoaded;

        public VisitorsViewModel()
        {
            // The HasAny flags are computed properties, so count changes in the collections must
            // raise them here.
            ActiveVisitors.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(HasAnyActiveVisitors));
            InactiveVisitors.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(HasAnyInactiveVisitors));
            // Reads the active list before the inactive one, each with IsBusy rather than the pull
            // indicator.
            VisitorViewModel.VisitChanged += async (s, visitor) =>
            {
                if (_activeLoaded)
                    await RefresActiveAsync(false);
                if (_inactiveLoaded)
                    await RefresInactiveAsync(false);
            };

            // The command parameter is ignored, and every run of the command counts as a pull, so
            // IsRefreshing shows.
            RefreshActiveCommand = ReactiveCommand.CreateFromTask<object>(_ => RefresActiveAsync(true));
            RefreshInactiveCommand = ReactiveCommand.CreateFromTask<object>(_ => RefresInactiveAsync(true));
            ApproveCommand = ReactiveCommand.CreateFromTask<VisitorViewModel>(visitor => visitor.ApproveAsync());
            DenyCommand = ReactiveCommand.CreateFromTask<VisitorViewModel>(visitor => visitor.DenyAsync());
            AmendVisitorCommand = new Command<VisitorViewModel>(async visitor => await Shell.Current.Navigation.PushAsync(new AmendVisitorPage(visitor)));
        }

        public ObservableCollection<VisitorViewModel> ActiveVisitors { get; } = new ObservableCollection<VisitorViewModel>();
        public ObservableCollection<VisitorViewModel> InactiveVisitors { get; } = new ObservableCollection<VisitorViewModel>();

        public bool HasAnyActiveVisitors => ActiveVisitors.Count > 0;
        public bool HasAnyInactiveVisitors => InactiveVisitors.Count > 0;

        [Reactive] public bool IsBusy { get; set; }
        [Reactive] public bool IsRefreshing { get; set; }

        public ReactiveCommand<object, Unit> RefreshActiveCommand { get; }
        public ReactiveCommand<object, Unit> RefreshInactiveCommand { get; }
        public ReactiveCommand<VisitorViewModel, Unit> ApproveCommand { get; }
        public ReactiveCommand<VisitorViewModel, Unit> DenyCommand { get; }
        public ICommand AmendVisitorCommand { get; }

        /// <summary>
        /// Reads the active visitors again; pulled is true when the user pulled the list to refresh it.
        /// </summary>
        public Task RefresActiveAsync(bool pulled) => RefreshAsync(true, pulled);

        /// <summary>
        /// Reads the cancelled and denied visitors again; pulled is true when the user pulled the list.
        /// </summary>
        public Task RefresInactiveAsync(bool pulled) => RefreshAsync(false, pulled);

        /// <summary>
        /// The pulled flag picks which indicator shows. The finally block clears both, so neither
        /// stays on after an error or a failed response.
        /// </summary>
        private async Task RefreshAsync(bool active, bool pulled)
        {
            if (pulled)
                IsRefreshing = true;
            else
                IsBusy = true;
            try
            {
                var response = await IBSSAPIService.GetVisitorsAsync(App.LastSelectedBuildingId, active);
                // On failure the list keeps its old items and its loaded flag stays as it was.
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    return;
                }
                // A null model counts as no visits and empties the list. The locations list holds
                // every visit's arrival location, duplicates and nulls included, and all the new
                // rows share it.
                var visits = response.Model ?? new List<VisitModel>();
                var locations = visits.Select(v => v.Visit_Arrival_Location).ToList();
                var list = active ? ActiveVisitors : InactiveVisitors;
                // Clear raises one Reset, then each Add raises another notification; for example,
                // 3 visits give 4 HasAny notifications.
                list.Clear();
                foreach (var visit in visits)
                    list.Add(new VisitorViewModel(visit, locations));
                if (active)
                    _activeLoaded = true;
                else
                    _inactiveLoaded = true;
            }
            finally
            {
                IsRefreshing = false;
                IsBusy = false;
            }
        }
    }
}
