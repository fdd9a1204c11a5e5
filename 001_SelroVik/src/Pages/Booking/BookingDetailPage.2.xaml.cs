/*
 * Adds a two-way bindable update flag to the booking detail page, and a check that matches a space
 * against the page's URL-escaped space id.
 */
using System;
using System.Reactive.Linq;
using AiForms.Renderers;
using SelroVik.Data.Spaces;
using SelroVik.Models.Maps;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Spaces;
using ReactiveUI;
using Splat;
using Xamarin.Forms;
using ZallaRa.Models.Local;

namespace SelroVik.Pages.Booking
{
    public partial class BookingDetailPage
    {
        /// <summary>
        /// The flag defaults to false, and TwoWay binding lets the page write changes back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty IsUpdateProperty = BindableProperty.Create(nameof(IsUpdate), typeof(bool), typeof(BookingDetailPage), false, BindingMode.TwoWay);

        /// <summary>
        /// SpaceId is unescaped before comparing, so "a%20b" matches a space whose SpaceId is "a
        /// b".
        /// </summary>
        bool IsRequestedSpace(SpaceViewModel s) => s.SpaceId == Uri.UnescapeDataString(SpaceId);
    }
}
