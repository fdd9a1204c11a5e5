/*
 * Shows the page for amending a visitor, binds it to the given view model, and shows the update
 * and cancel buttons only when AppRights grants the matching visit rights.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Popup;
using ZallaRa;
using ZallaRa.Enum;
using ZallaRa.Services;
using SelroVik.Views;
using SelroVik.ViewModels.Visitors;
namespace SelroVik.Pages.Visitors
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AmendVisitorPage : ContentPage
	{
		public AmendVisitorPage(VisitorViewModel vm)
		{
			InitializeComponent();
			// The XAML bindings resolve against this view model.
			this.BindingContext = vm;
			// Visibility is checked once, at construction, so later changes to rights don't show
			// or hide these buttons.
			UpdateButton.IsVisible = AppRights.CheckRight(VisitRights.Add);
			CancelButton.IsVisible = AppRights.CheckRight(VisitRights.Delete);
		}
	}
}
