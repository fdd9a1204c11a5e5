/*
 * Once the view is activated, it binds the view model to its controls: the last-updated label,
 * pull-to-refresh tied to the Refresh command, a switch between the content and loading layouts,
 * and an unlock button that is shown only for a selected locker. Every binding is disposed on
 * deactivation.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SelroVik.Interface;
using SelroVik.Services;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Lockers;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LockersBookingView : ReactiveContentView<LockersBookingViewModel>, IRefreshablePage
	{
		public LockersBookingView()
		{
			InitializeComponent();

			this.WhenActivated(d =>
			{
				this.OneWayBind(ViewModel, x => x.UpdatedDate, x => x.LastUpdatedLabel.Text)
					.DisposeWith(d);

				this.OneWayBind(ViewModel, x => x.LastUpdatedDate, x => x.LastUpdatedLabel.IsVisible,
						x => x != null)
					.DisposeWith(d);

				// The spinner follows the command's execution state, so it stops by itself when
				// the refresh finishes.
				this.WhenAnyObservable(x => x.ViewModel.Refresh.IsExecuting)
					.BindTo(this, x => x.PullToRefresh.IsLoading)
					.DisposeWith(d);

				this.BindCommand(ViewModel, x => x.Refresh,
						x => x.PullToRefresh)
					.DisposeWith(d);

				// This predicate and the next one are complements, so exactly one of the two
				// layouts is visible at a time.
				this.OneWayBind(ViewModel, x => x.LoadingState, x => x.StackLayout.IsVisible,
					x => x == LoadingState.Loaded).DisposeWith(d);

				this.OneWayBind(ViewModel,
						x => x.LoadingState, x => x.LoadingStackLayout.IsVisible,
						x => x != LoadingState.Loaded)
					.DisposeWith(d);

				// The view model is read once here, and a null view model passes a null action.
				DefaultActionButton.Bind(this, this.ViewModel?.DefaultAction);

				// With no locker selected, the pair is (default, false), so the button loses its
				// command and is hidden.
				this.WhenAnyValue(x => x.ViewModel.SelectedLocker)
					.Select(a => a is { } ? (a.Unlock, true) : (default, false))
					.Subscribe(t =>
					{
						UnlockLockersActionButton.Command = t.Item1;
						UnlockLockersActionButton.IsVisible = t.Item2;
					})
					.DisposeWith(d);

				this.WhenAnyValue(view => view.ViewModel.SelectedLocker, selector: a => a as object)
					.BindTo(this, view => view.UnlockLockersActionButton.CommandParameter)
					.DisposeWith(d);
			});
		}
	}
}
