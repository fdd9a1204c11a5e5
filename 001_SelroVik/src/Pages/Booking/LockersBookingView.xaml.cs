/*
 * Connects the view model's locker list and refresh command to the list view, pull-to-refresh
 * control, busy indicator and empty-state panel, adding every binding to the given disposables so
 * they end together.
 */
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking {
  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class LockersBookingView : ReactiveContentView<LockersBookingViewModel>, IRefreshablePage {
    void BindViewModel (CompositeDisposable disposables) {
      this.OneWayBind (ViewModel, vm => vm.MyLockers, v => v.Listview.ItemsSource)
          .DisposeWith (disposables);

      // The list shows only while the count is above zero, so 3 lockers make it visible and 0
      // hides it.
      this.OneWayBind (ViewModel, vm => vm.MyLockers.Count, v => v.Listview.IsVisible, l => l > 0)
          .DisposeWith (disposables);

      this.OneWayBind (ViewModel, vm => vm.Refresh, v => v.PullToRefresh.RefreshCommand)
          .DisposeWith (disposables);

      // The refresh command's running state drives both the pull spinner here and the busy
      // indicator below.
      this.WhenAnyObservable (x => x.ViewModel.Refresh.IsExecuting)
          .BindTo (this, x => x.PullToRefresh.IsRefreshing)
          .DisposeWith (disposables);


      this.WhenAnyObservable (x => x.ViewModel.Refresh.IsExecuting)
          .BindTo (this, x => x.BusyIndicator.IsBusy)
          .DisposeWith (disposables);

      // The empty panel shows only when the view model is not refreshing and holds zero lockers,
      // so a refresh with 0 lockers keeps it hidden.
      this.WhenAnyValue (x => x.ViewModel.IsRefreshing, x => x.ViewModel.MyLockers.Count,
                     (b, i) => b == false && i == 0)
          .BindTo (this, x => x.NoLockersPanel.IsVisible)
          .DisposeWith (disposables);
    }
  }
}
