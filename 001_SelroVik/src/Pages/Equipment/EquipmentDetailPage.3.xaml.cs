using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.ViewModels.Equipment;
using ReactiveUI;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using SelroVik.ViewModels.Equipment.Items;
using SelroVik.ViewModels.Estimates;
using SelroVik.Models;
using SelroVik.ViewModels.Customers;
using SelroVik.ViewModels.Jobs;

namespace SelroVik.Pages.Equipment
{
    [QueryProperty(nameof(EquipmentId), "eq")]
    [QueryProperty(nameof(Location), "loc")]
    [QueryProperty(nameof(IsFromSearch), "fromsearch")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentDetailPage : ReactiveContentPage<EquipmentDetailViewModel>
    {
        /// <summary>
        /// Builds the page and wires each navigation command on the view model to a Shell route;
        /// the whole body is in one try block, so a failure at any step is only logged by
        /// LogExceptionIfDebug and the commands after that step stay unassigned.
        /// </summary>
        public EquipmentDetailPage()
        {
            try
            {
                InitializeComponent();

                // Every view model assigned to ViewModel is pushed into BindingContext, so the
                // XAML bindings always resolve against the current view model.
                this.WhenAnyValue(x => x.ViewModel).BindTo(this, x => x.BindingContext);

                this.WhenActivated(d =>
                {
                });

                // WhenAnyValue also emits the current value on subscription, so the button is
                // styled once at startup and again on each IsFavourite change; the handler reads
                // ViewModel.IsFavourite rather than the emitted value.
                this.WhenAnyValue(x => x.ViewModel.IsFavourite).Subscribe(_ => SetFavouriteButton(ViewModel.IsFavourite));

                ViewModel.OpenDetail = new Command<Dictionary<string, object>>(async queryString =>
                {
                    // The route segment comes from the "type" entry, so the dictionary must
                    // contain that key or the lookup throws inside the command.
                    await UIHelpers.NavigateAsync($"../items/{queryString["type"]}", queryString);
                });

                ViewModel.OpenCounter = new Command<Dictionary<string, object>>(async queryString =>
                {
                    await UIHelpers.NavigateAsync("counter", queryString);
                });

                ViewModel.OpenServices = new Command<Dictionary<string, object>>(async queryString =>
                {
                    await UIHelpers.NavigateAsync("services", queryString);
                });

                ViewModel.OpenEquipments = new Command<Dictionary<string, object>>(async queryString =>
                {
                    await UIHelpers.NavigateAsync("equipments", queryString);
                });

                ViewModel.OpenCustomerEquipments = new Command<Dictionary<string, object>>(async queryString =>
                {
                    await UIHelpers.NavigateAsync("customers", queryString);
                });

                ViewModel.OpenHistory = new Command<Dictionary<string, object>>(async queryString =>
                {
                    await UIHelpers.NavigateAsync("history", queryString);
                });

                ViewModel.OpenPartSearch = new Command<Dictionary<string, object>>(async queryString =>
                {
                    await UIHelpers.NavigateAsync("../jobs/plist", queryString);
                });

                // The string is a "~~"-separated list: the first segment is the target page, the
                // second holds the query entries, and the last may be a back flag or a part-search
                // marker.
                ViewModel.OpenEstimates = new Command<string>(async queryString =>
                {
                    var param = queryString.Split("~~").ToList();

                    // A last segment that parses as true means go back instead of navigating; for
                    // example "estimates~~true" only calls BackAsync.
                    if (bool.TryParse(param.Last(), out bool isBackToPrevious) && isBackToPrevious is true)
                    {
                        await UIHelpers.BackAsync();
                        return;
                    }

                    var page = param.FirstOrDefault();

                    // List.Contains needs a segment exactly equal to "EstimateServices", while the
                    // PartSearch check below is a substring test on the last segment.
                    if (param.Contains("EstimateServices"))
                    {
                        var partPage = param.LastOrDefault();

                        if (partPage.Contains("PartSearch"))
                        {
                            // The flag follows the "|"; for "EstimateServices~~PartSearch|true" it
                            // parses as true, so the current estimate is handed to the services
                            // view model before opening services two levels up.
                            if (bool.TryParse(partPage.Split("|").ElementAtOrDefault(1), out bool selectable) &&
                                selectable is true)
                            {
                                ViewModelFactory.GetVM<EstimateServicesViewModel>().CurrentEstimate =
                                    EstimatesViewModel.Estimate;

                                await UIHelpers.NavigateAsync("../../services", null, true, false);
                                return;
                            }
                        }
                    }

                    // Reached only when neither the back flag nor the selectable part-search case
                    // has returned.
                    ViewModelFactory.RemovePreviousVM<EstimatesViewModel>();

                    // Each entry's key is the entry with its first space removed and its value is
                    // the text after its last space, with a value of "Deleted" passed through
                    // JsonObject.Create; an entry without a space makes IndexOf return -1 and
                    // Remove throw.
                    await UIHelpers.NavigateAsync(page, param.ElementAtOrDefault(1).ToDictionary(x =>
                        x.Remove(x.IndexOf(' '), 1), y => y.Split(' ').Last().Equals("Deleted")
                        ? JsonObject.Create(y.Split(' ').Last()) : y.Split(' ').Last()));
                });

                // Follows the same "~~" format and steps as OpenEstimates, but the selectable
                // part-search case sets no current estimate before opening services.
                ViewModel.OpenOrders = new Command<string>(async queryString =>
                {
                    var param = queryString.Split("~~").ToList();

                    if (bool.TryParse(param.Last(), out bool isBackToPrevious) && isBackToPrevious is true)
                    {
                        await UIHelpers.BackAsync();
                        return;
                    }

                    var page = param.FirstOrDefault();

                    if (param.Contains("OrderServices"))
                    {
                        var partPage = param.LastOrDefault();

                        if (partPage.Contains("PartSearch"))
                        {
                            if (bool.TryParse(partPage.Split("|").ElementAtOrDefault(1), out bool selectable) &&
                                selectable is true)
                            {
                                await UIHelpers.NavigateAsync("../../services", null, true, false);
                                return;
                            }
                        }
                    }

                    ViewModelFactory.RemovePreviousVM<OrdersViewModel>();

                    await UIHelpers.NavigateAsync(page, param.ElementAtOrDefault(1).ToDictionary(x =>
                        x.Remove(x.IndexOf(' '), 1), y => y.Split(' ').Last().Equals("Deleted")
                        ? JsonObject.Create(y.Split(' ').Last()) : y.Split(' ').Last()));
                });

                ViewModel.OpenInvoices = new Command<Dictionary<string, object>>(async queryString =>
                {
                    // The leading slash makes this an absolute Shell route, unlike the relative
                    // routes used by the other commands.
                    await UIHelpers.NavigateAsync("/salesroot/invoices", queryString);
                });

                ViewModel.OpenTransferSearch = new Command<Dictionary<string, object>>(async queryString =>
                {
                    await UIHelpers.NavigateAsync("../../../parts/transfer", queryString);
                });
            }
            catch (Exception e)
            {
                e.LogExceptionIfDebug();
            }

        }

        /// <summary>
        /// Sets the icon colour at once and swaps the icon image 100 ms later; as an async void
        /// method its caller never waits for the swap.
        /// </summary>
        private async void SetFavouriteButton(bool x)
        {
            FavouriteButton.IconColor = x ? App.GetThemeColor("ui-accent") : App.GetThemeColor("ui-text");
            FavouriteButton.IconColor = x ? App.GetThemeColor("ui-accent") : App.GetThemeColor("ui-text");

            await Task.Delay(100);

            FavouriteButton.Icon = x ? "favourite_on" : "favourite_off";
        }
    }
}
