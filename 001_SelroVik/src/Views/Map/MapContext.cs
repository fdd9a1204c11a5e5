using Syncfusion.SfSchedule.XForms;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Svg.Skia;
using Xamarin.Forms;

using SelroVik.Cards;
using SelroVik.Models.Map;
using SelroVik.Renderer.Interface.Map;
using SelroVik.Renderer.Interface.Map.Pins;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Equipment.Interface;
using SelroVik.ViewModels.Interface;
using SelroVik.ViewModels.Interface.Tenant;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Search.Interface;
using ZallaRa.Models;
using System.Windows;

namespace SelroVik.Views.Map
{
    /// <summary>
    /// Any is zero, so an unassigned MapContext means Any. The values are implicit, so reordering
    /// the members changes their numbers.
    /// </summary>
    public enum MapContext
    {
        Any,
        Spaces,
        Equipment
    }
}
