/*
 * Creates its own MyTasksViewModel and, each time the view is activated, binds the view model's
 * observable task groups (overdue, not-yet-overdue, optional and their completed forms) to list
 * views, section titles, dividers and badges. A connectivity subscription made once in the
 * constructor shows or hides the offline banners. Tapping an item pushes a detail page for that
 * task, and a long press pushes a filter page that shares this view model. Bindings made on
 * activation are disposed when the view deactivates, while the activation hook and the
 * connectivity subscription are added to Subscriptions.
 */
using FFImageLoading.Forms;
using SelroVik.Data.Extensions;
using SelroVik.Helpers;
using SelroVik.Interface;
using SelroVik.Models.Tasks;
using SelroVik.ViewModels.Tasks;
using ZallaRa.Models;
using ReactiveUI;
using Splat;
using Syncfusion.ListView.XForms;
using System.Reactive.Linq;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using SelroVik.Services;

namespace SelroVik.Pages.Tasks;

public partial class MyTasksView : ContentView, ITab
{
    public MyTasksViewModel? ViewModel => BindingContext as MyTasksViewModel;

    public MyTasksView()
    {
        InitializeComponent();
        // The binding context must be set before the subscriptions below, because the ViewModel
        // property reads it and is dereferenced with the null-forgiving operator.
        BindingContext = new MyTasksViewModel();

		// Merge over a single source passes the readings straight through: status is true only for
		// NetworkAccess.Internet, so both banners appear whenever internet access is lost.
		Observable.Merge(ViewModel!.Connectivity.Monitor.Select(x => x.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet))
			.Subscribe(status => UnableToConnect.IsVisible = ConnectivityDays.IsVisible = !status)
			.DisposeWith(Subscriptions);

		// Binding Up
		this
			.WhenActivated(disposable =>
			{
                // Pairs each group with its Space_Name, and the list shows the group only while
                // that name is non-null; for example, a group whose Space_Name is null clears
                // ItemsSource to null.
                Observable.CombineLatest(
                    ViewModel.OverdueTasks.Select(x => x?.Space_Name),
                    ViewModel.OverdueTasks,
                    (l, x) => (l, x))
                    .SubscribeSafe(async a =>
                    {
                        // Awaited before ItemsSource is assigned, so the assignment happens after
                        // this call completes.
                        await OverdueTasks_List.TEnsureUIThread();
                        OverdueTasks_List.ItemsSource = a.l is not null
                            ? a.x
                            : null;

                        if (!(a.l is not null || a.x is not null))
                            OverdueTasks_List.ItemsSource ??= a.x;
                    })
                    .DisposeWith(disposable);

				ViewModel.OverdueTasks
					.Subscribe(x => OverdueTasks_Noti.IsVisible = x is not null)
					.DisposeWith(disposable);

				// The not-yet-overdue and optional titles and dividers are shown only while there
				// is no overdue group, and they hide as soon as one arrives.
				ViewModel.OverdueTasks
					.Select(x => x is null)
					.Subscribe(x => NotYetOverdueTasks_Title.IsVisible = NotYetOverdueTasks_Divider.IsVisible = OptionalTasks_Title.IsVisible = OptionalTasks_Divider.IsVisible = x)
					.DisposeWith(disposable);

                Observable.CombineLatest(
                    ViewModel
                        .NotYetOverdueTasks
                        .Select(x => x?.Space_Name),
                    ViewModel
                        .NotYetOverdueTasks,
                    (l, x) => (l, x))
                        .SubscribeSafe(async a =>
                        {
                            await NotYetOverdueTasks_List.TEnsureUIThread();
                            NotYetOverdueTasks_List.ItemsSource = a.l is not null
                                ? a.x
                                : null;
                            if(!(a.l is not null || a.x is not null))
                                NotYetOverdueTasks_List.ItemsSource ??= a.x;
                        })
					.DisposeWith(disposable);

				// True when the completed group is missing, has null Tasks, or has zero tasks, and
				// the title and divider visibility follows that value.
				ViewModel.CompletedOverdueTasks
					.Select(x => x is null || x.Tasks is null || x.Tasks.Count == 0)
					.Subscribe(x => CompleteOverdueTasks_Title.IsVisible = CompleteOverdueTasks_Divider.IsVisible = x)
					.DisposeWith(disposable);

                ViewModel
                    .CompletedOverdueTasks
                    .SubscribeSafe(async x =>
                    {
                        await CompleteOverdueTasks_List.TEnsureUIThread();
                        // The list gets the Tasks collection only when it holds at least one task;
                        // otherwise ItemsSource is null.
                        CompleteOverdueTasks_List.ItemsSource = x is not null && x.Tasks is not null && x.Tasks.Count != 0
                            ? x!.Tasks
                            : null;
                    })
                    .DisposeWith(disposable);

				ViewModel.NotYetOverdueTasks
					.Select(x => x is not null)
					.Subscribe(x => NotYetOverdue_Noti.IsVisible = x)
					.DisposeWith(disposable);

				Observable.CombineLatest(
					ViewModel.OptionalTasks
						.Select(x => x?.Space_Name), 
					ViewModel.OptionalTasks, 
					(l, x) => (l, x))
					.SubscribeSafe(async a =>
					{
						await OptionalTasks_List.TEnsureUIThread();
                        OptionalTasks_List.ItemsSource = a.l is not null
							? a.x
                            : null;
                        if (!(a.l is not null || a.x is not null))
                            OptionalTasks_List.ItemsSource ??= a.x;
                    })
					.DisposeWith(disposable);

				ViewModel.OptionalTasks
					.Subscribe(x => OptionalTasks_Noti.IsVisible = x is not null)
					.DisposeWith(disposable);

				ViewModel.CompletedOptionalTasks
					.Select(x => x is null || x.Tasks is null || x.Tasks.Count == 0)
					.Subscribe(x => CompletedOptionalTasks_Title.IsVisible = CompletedOptionalTasks_Divider.IsVisible = x)
					.DisposeWith(disposable);

                ViewModel
                    .CompletedOptionalTasks
                    .SubscribeSafe(async x =>
                    {
                        await CompletedOptionalTasks_List.TEnsureUIThread();
                        CompletedOptionalTasks_List.ItemsSource = x is not null && x.Tasks is not null && x.Tasks.Count != 0
                            ? x!.Tasks
                            : null;
                    })
                    .DisposeWith(disposable);
			})
			.DisposeWith(Subscriptions);
	}

	/// <summary>
	/// Both fields are set on each tap, just before navigation, to record the tapped task and the
	/// list it came from.
	/// </summary>
	SfListView? lastTappedItemList;
	TaskViewModel? lastTappedItem;
	private async void SfListView_ItemTapped(object sender, ItemEventArgs e)
	{
        // Any exception thrown while navigating is sent as an alert message, so it does not escape
        // this async void handler.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            try
            {
                lastTappedItem = e.DataItem as TaskViewModel;
                lastTappedItemList = sender as SfListView;
                // The detail page receives the tapped task and its source list; the cast yields
                // null if DataItem is not a TaskViewModel.
                await this.Navigation!.PushAsync(new TaskViewDetailPage((e.DataItem as TaskViewModel)!, lastTappedItemList!));
            }
            catch (System.Exception ex)
            {
                MessagingService.Current.SendMessage(MessageKeys.AlertMessage, ex.Message);
            }
        });
    }

	private void SfListView_ItemLongPress(object sender, ItemLongPressEventArgs e)
	{
        // The returned task is not awaited, so the handler returns before the filter page is
        // pushed.
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await this.Navigation!.PushAsync(new MyTasksFilterView(ViewModel!));
        });
    }

	/// <summary>
	/// Has no body, so calling it leaves the subscriptions and the last-tapped fields as they are.
	/// </summary>
	public void Clean() { }
}
