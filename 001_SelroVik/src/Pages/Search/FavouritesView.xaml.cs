/*
 * Shows favourite searches in tabs, and refreshes the page of the tab that becomes selected. Once
 * the view is active, the tab host's selected index drives the switcher, and each tab's visibility
 * follows its own view-model flag. The switcher is hidden when all three flags are false. Refresh
 * runs again for the last recorded index.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using SelroVik.Interface;
using SelroVik.ViewModels.Search;
using ReactiveUI;
using ReactiveUI.XamForms;
using Sharpnado.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FavouritesView : ReactiveContentView<FavouriteSearchViewModel>, ITab
	{
		public string Key => "favourites";

		/// <summary>
		/// Starts at -1, so a Refresh before any tab change does nothing, because RefreshTab
		/// ignores negative indexes.
		/// </summary>
		private int _lastIndex = -1;

		public FavouritesView()
		{
			InitializeComponent();
			ViewModel = new FavouriteSearchViewModel();
			this.WhenActivated(disposables =>
			{
				this.WhenAnyValue(x => x.TabHost.SelectedIndex)
					.BindTo(this, x => x.Switcher.SelectedIndex)
					.DisposeWith(disposables);

				this.OneWayBind(ViewModel, vm => vm.IsSpacesVisible, v => v.SpacesTab.IsVisible)
					.DisposeWith(disposables);

				this.OneWayBind(ViewModel, vm => vm.IsColleaguesVisible, v => v.ColleaguesTab.IsVisible)
					.DisposeWith(disposables);

				this.OneWayBind(ViewModel, vm => vm.IsEquipmentVisible, v => v.EquipmentTab.IsVisible)
					.DisposeWith(disposables);

				this.WhenAnyValue(x => x.ViewModel.IsSpacesVisible,
						x => x.ViewModel.IsColleaguesVisible,
						x => x.ViewModel.IsEquipmentVisible,
						(s, c, e) => s || c || e)
					.BindTo(this, x => x.Switcher.IsVisible)
					.DisposeWith(disposables);
			});
		}

		private Task RefreshTab(int index)
		{
			try
			{
				// Out-of-range indexes, including the initial -1, are skipped.
				if (index >= 0 && index < Switcher.Children.Count)
				{
					var child = Switcher.Children.ElementAt(index) as ILazyView;
					if (child?.Content is IRefreshablePage refreshChild)
						refreshChild.Refresh();
				}
			}
			catch (Exception exception)
			{
				// Failures are logged and swallowed, so a failing refresh does not escape into the
				// async void tab handler.
				exception.Log();
			}

			return Task.CompletedTask;
		}

		private async void TabHost_OnSelectedTabIndexChanged(object sender, SelectedPositionChangedEventArgs e)
		{
			var index = (int)e.SelectedPosition;
			// Selecting the tab that is already recorded does not refresh it again.
			if (_lastIndex == index) return;
			_lastIndex = index;
			await RefreshTab(index);
		}

		public async Task Refresh()
		{
			await RefreshTab(_lastIndex);
		}
	}
}
