/*
 * A black-backed page that forwards its lifecycle to a bound SharedBaseViewModel and paints a
 * theme-aware radial gradient background. On appearing it subscribes to app theme changes, raises
 * PageAppearing, notifies the view model and starts its one-time view-ready load; on disappearing
 * it reverses these steps. The paint handler remembers the canvas it draws on, so a theme change
 * can request a repaint. Size changes push the current display orientation into the view model.
 */
using System;
using ZallaRa.Interface;
using ZallaRa.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace ZallaRa.Pages
{
	public class CustomContentPage : ContentPage, IView
	{
		private SKCanvasView _canvasView;

		public event Action PageAppearing;
		public event Action PageDisappearing;

		public bool IsPageAppeared { get; set; }
		public bool IsPageDisappeared { get; set; }

		/// <summary>
		/// Null when the binding context is missing or is not a SharedBaseViewModel, so callers
		/// check it first.
		/// </summary>
		public SharedBaseViewModel ViewModel => BindingContext as SharedBaseViewModel;

		public CustomContentPage()
		{
			BackgroundColor = Color.Black;

			SizeChanged += (sender, args) => UpdateDeviceOrientation();
			UpdateDeviceOrientation();
		}

		// For refresh page background
		private void OnRequestedThemeChanged(object s, AppThemeChangedEventArgs a)
		{
			if (_canvasView != null)
			{
				_canvasView.InvalidateSurface();
			}
		}

		private void UpdateDeviceOrientation()
		{
			if (ViewModel != null)
			{
				ViewModel.DeviceOrientation = DeviceDisplay.MainDisplayInfo.Orientation;
				ViewModel.IsLandscape = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape;
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Removing before adding keeps a single subscription when the page appears repeatedly.
			Application.Current.RequestedThemeChanged -= OnRequestedThemeChanged;
			Application.Current.RequestedThemeChanged += OnRequestedThemeChanged;
			_canvasView?.InvalidateSurface();

			OnPageAppearing();

			if (ViewModel != null)
			{
				ViewModel.OnPageAppearing();

				if (!ViewModel.IsViewReady && !ViewModel.IsViewLoading)
				{
					ViewModel.IsViewLoading = true;
					await ViewModel.OnViewReady();
				}
			}
		}

		protected override void OnDisappearing()
		{
			if (ViewModel != null)
			{
				ViewModel.OnPageDisappearing();
			}

			OnPageDisappeared();

			Application.Current.RequestedThemeChanged -= OnRequestedThemeChanged;

			base.OnDisappearing();
		}

		protected void OnPageAppearing()
		{
			IsPageAppeared = true;
			IsPageDisappeared = false;
			PageAppearing?.Invoke();
		}

		protected void OnPageDisappeared()
		{
			IsPageAppeared = false;
			IsPageDisappeared = true;
			PageDisappearing?.Invoke();
		}

		protected void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			// Cached so OnRequestedThemeChanged and OnAppearing can invalidate this canvas later.
			_canvasView = sender as SKCanvasView;
			if (_canvasView == null) return;

			var viewModel = _canvasView.BindingContext as SharedBaseViewModel;
			if (viewModel == null) return;

			var info = args.Info;
			var surface = args.Surface;
			var canvas = surface.Canvas;

			canvas.Clear();

			var srhColors = new[] { new SKColor(12, 13, 15, 255), new SKColor(12, 13, 15, 200) };
			var slhColors = new[] { new SKColor(255, 255, 255, 255), new SKColor(255, 255, 255, 200) };
			using (var paint = new SKPaint())
			{
				// The radius is display width plus 100 density-scaled units, e.g. 1080 + 100×3 =
				// 1380 pixels; the first colour holds to 35% of it, then fades to alpha 200.
				paint.Shader = SKShader.CreateRadialGradient(new SKPoint(info.Rect.Left, info.Rect.Top), (float)(DeviceDisplay.MainDisplayInfo.Width + (100 * DeviceDisplay.MainDisplayInfo.Density)), viewModel.IsLightTheme ? slhColors : srhColors, new float[] { .35f, 1 }, SKShaderTileMode.Clamp);
				canvas.DrawRect(info.Rect, paint);
			}
		}

		public virtual void OnActivityResume()
		{
			if (ViewModel != null)
			{
				ViewModel.OnActivityResume();
			}
		}
	}
}
