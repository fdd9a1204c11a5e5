/*
 * Shows one of two equipment lists for a room, chosen by the view model's EquipType, and keeps
 * that choice in step with a segmented control. While the page is active, reactive subscriptions
 * set the lists' visibility from EquipType, copy IsRefreshing and RefreshCommand onto both lists,
 * and write each segment selection back to EquipType. Activation then sets the starting segment
 * and queues a scroll of the available list to its first row. The subscriptions are disposed with
 * the activation scope.
 */
using ReactiveUI.XamForms;
using SelroVik.ViewModels.Controls;
using ReactiveUI;
using System;
using Xamarin.Forms;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SelroVik.Models;
using Application = Xamarin.Forms.Application;

namespace SelroVik.Pages.Workspace.Controls
{
    public partial class RoomEquipmentPage : ReactiveContentPage<RoomEquipmentViewModel>
    {
        public RoomEquipmentPage()
        {
            this.InitializeComponent();
            this.ApplyBindings();

            this.BusyIndicator.ViewBoxHeight = 70;

            this.WhenActivated(d =>
            {
                this.WhenAnyValue(x => x.ViewModel.EquipType)
                    .Where(x => this.ViewModel != null)
                    .Subscribe(type =>
                    {
                        // Only the available type shows the available list; every other value, the
                        // booked type included, shows the booked list.
                        var isAvailableSelected = type == AvailableEquipment.AvailableType;

                        this.AvailableList.IsVisible = isAvailableSelected;
                        this.BookedList.IsVisible = !isAvailableSelected;
                    })
                    .DisposeWith(d);

                // Both lists take the same refresh flag and command from the view model, so
                // pull-to-refresh on either list drives one shared refresh state.
                this.WhenAnyValue(x => x.ViewModel.IsRefreshing)
                    .Where(isRefreshing => this.ViewModel != null)
                    .Subscribe(isRefreshing => this.AvailableList.IsRefreshing = this.BookedList.IsRefreshing = isRefreshing)
                    .DisposeWith(d);

                this.WhenAnyValue(x => x.ViewModel.RefreshCommand)
                    .Where(cmd => this.ViewModel != null)
                    .Subscribe(cmd => {
                        this.AvailableList.RefreshCommand = cmd;
                        this.BookedList.RefreshCommand = cmd;                        
                    })
                    .DisposeWith(d);

                this.WhenAnyValue(x => x.Segments.SelectedItem)
                    .Where(selected => this.ViewModel != null)
                    .Subscribe(selected => this.ViewModel.EquipType = (AvailableEquipment.AvailableType == selected as string) ? AvailableEquipment.AvailableType : AvailableEquipment.BookedType)
                    .DisposeWith(d);

                if (this.ViewModel != null)
                {
                    // Past events are forced to the booked type before the segment is set, so the
                    // selection subscription above writes back booked rather than available.
                    if (this.ViewModel.IsInPastEvent) this.ViewModel.EquipType = AvailableEquipment.BookedType;
                    this.Segments.SelectedItem = this.ViewModel.EquipType;
                }
                else
                {
                    this.Segments.SelectedItem = AvailableEquipment.AvailableType;
                }

                // Queued to the main thread so the scroll runs after the activation code finishes
                // rather than during it.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => this.AvailableList.LayoutManager.ScrollToRowIndex(0, ScrollToPosition.Start));
            });
        }

        private void ApplyBindings()
        {
            this.Segments.SetBinding(Syncfusion.XForms.Buttons.SfSegmentedControl.SelectedItemProperty, nameof(RoomEquipmentViewModel.EquipType), BindingMode.OneWay);
            this.AvailableList.SetBinding(Syncfusion.ListView.XForms.SfListView.IsRefreshingProperty, nameof(RoomEquipmentViewModel.IsRefreshing), BindingMode.TwoWay);
            this.AvailableList.SetBinding(Syncfusion.ListView.XForms.SfListView.RefreshCommandProperty, nameof(RoomEquipmentViewModel.RefreshCommand), BindingMode.OneWay);
        }
    }
}
