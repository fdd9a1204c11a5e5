using System;
using System.Reactive.Linq;
using Xamarin.Forms;

using SelroVik.Helpers;
using SelroVik.ViewModels.Interface;
using SelroVik.ViewModels.Search.Interface;
using SelroVik.ViewModels.Visitors.Interface;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Interface.Tenant;
using SelroVik.ViewModels.Notifications;

using ZallaRa.Models;
using SelroVik.ViewModels.Equipment.Interface;
using SelroVik.Cards;
using DynamicData;
using SelroVik.Models.Search;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.News.Interface;
using SelroVik.ViewModels.CapitalPlant.Interface;
using SelroVik.ViewModels.Help;
using ReactiveUI;
using SelroVik.ViewModels.Colleagues.Interface;
using SelroVik.Pages;
using SelroVik.Pages.BuildingSelector.Interface;
using SelroVik.Pages.Help.Interface;
using SelroVik.Pages.MainPage.Interface;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// Values are powers of two so items combine bitwise. For example, Workspaces | Maps | Lockers
    /// is 289 (1 + 32 + 256).
    /// </summary>
    [Flags]
    public enum BuildingMenuItems
    {
        /// <summary>
        /// No member is zero, so an empty combination has no name and prints as 0.
        /// </summary>
        Workspaces = 1,
        Amenities = 2,
        Tasks = 4,
        Equipment = 8,
        Visitors = 16,
        Maps = 32,
        Colleagues = 64,
        Tickets = 128,
        Lockers = 256
    }
}
