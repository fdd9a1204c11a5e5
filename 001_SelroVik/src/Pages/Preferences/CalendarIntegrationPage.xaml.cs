/*
 * Shows a preferences page whose switch cell stays in two-way sync with the view model's
 * SyncBookings flag while the page is active.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AiForms.Renderers;
using SelroVik.ViewModels.Preferences;
using SelroVik.Views.NavigationBar;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SelroVik.Pages.Preferences
{
    public partial class CalendarIntegrationPage : ReactiveContentPage<CalendarPreferencesViewModel>
    {
        public CalendarIntegrationPage()
        {
            InitializeComponent();
            ViewModel = new CalendarPreferencesViewModel(null);


            this.WhenActivated(disposables =>
            {
                // Bind is two-way, and DisposeWith ends it on deactivation, so a new binding is
                // made on each activation.
                this.Bind(ViewModel, vm => vm.SyncBookings, v => v.SyncBookingsCell.On)
                    .DisposeWith(disposables);
            });
        }
    }
}
