/*
 * Ties label visibility to view-model flags and exposes a refresh that runs the view model's
 * command.
 */
using SelroVik.Extensions;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using System;
using System.Reactive.Linq;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LockersBookingView : ReactiveContentView<LockersBookingViewModel>, IRefreshablePage
	{
		public LockersBookingView()
		{
			this.InitializeComponent();

			// Subscriptions are made only when the binding context is already a
			// LockersBookingViewModel after InitializeComponent.
			if (BindingContext is LockersBookingViewModel viewModel)
            {
				viewModel.WhenAnyValue(x => x.IsZoneVisible).Subscribe(z => 
				{
					// Once true, the label's IsVisible stops following its binding.
					if (z)
						ZoneLabel.RemoveBinding(IsVisibleProperty);

                }).DisposeWith(_cleanUp);

				viewModel.WhenAnyValue(x => x.IsSpaceSet).Subscribe(z =>
				{
					if (z)
						SpaceLabel.RemoveBinding(IsVisibleProperty);

				}).DisposeWith(_cleanUp);
			}

		}

		public void Refresh()
        {
			// Subscribe is what runs the command's cold observable.
			ViewModel?.Refresh.Execute().Subscribe();
        }
	}
}
