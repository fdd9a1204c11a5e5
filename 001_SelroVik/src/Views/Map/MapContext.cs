/*
 * Selects the context a map works in; Any is value zero, so an unset MapContext field holds Any
 * rather than Spaces or Equipment.
 */
using Syncfusion.SfSchedule.XForms;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Svg.Skia;
using Xamarin.Forms;

using SelroVik.Cards;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Search;
using ZallaRa.Models;
using System.Windows;

namespace SelroVik.Views.Map
{
    public enum MapContext
    {
        Any,
        Spaces,
        Equipment
    }
}
