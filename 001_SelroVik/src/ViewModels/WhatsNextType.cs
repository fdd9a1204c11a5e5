/*
 * Distinguishes two kinds of what's-next item, with Appointment as value zero and so the default.
 */
using Syncfusion.SfCalendar.XForms;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Reactive;
using SelroVik.Helpers;
using Svg.Skia;

namespace SelroVik.ViewModels
{
    public enum WhatsNextType
    {
        Appointment,
        Advice
    }
}
