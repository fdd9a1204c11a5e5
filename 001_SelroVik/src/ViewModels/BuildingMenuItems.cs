/*
 * Flags naming the menu entries a building can offer; each value is a distinct power of two, so a
 * set combines bitwise, e.g. Workspaces | Maps is 1 + 32 = 33.
 */
using System;
using System.Reactive.Linq;
using Xamarin.Forms;

using SelroVik.Helpers;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Notifications;

using ZallaRa.Models;
using SelroVik.Cards;
using DynamicData;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Help;
using ReactiveUI;
using SelroVik.Pages;

namespace SelroVik.ViewModels
{
    [Flags]
    public enum BuildingMenuItems
    {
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
