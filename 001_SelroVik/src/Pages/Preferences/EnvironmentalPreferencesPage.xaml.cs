/*
 * Shows temperature and sound level choices from a view model in two cells and keeps each cell's
 * selection in sync with it while the page is active.
 */
using System.Reactive.Disposables;
using SelroVik.ViewModels.Preferences;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Preferences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvironmentalPreferencesPage
    {
        public EnvironmentalPreferencesPage()
        {
            InitializeComponent();
            // The page builds its own view model, passing null to its constructor.
            ViewModel = new EnvironmentalPreferencesViewModel(null);

            // Disposing the bindings on deactivation detaches the page from the view model.
            this.WhenActivated(
                disposables =>
                {
                    this.OneWayBind(ViewModel, vm => vm.AvailableTemperatures, v => v.TemperatureCell.Items)
                        .DisposeWith(disposables);
                    this.OneWayBind(ViewModel, vm => vm.AvailableSoundLevels, v => v.SoundLevelCell.Items)
                        .DisposeWith(disposables);

                    // Two-way, unlike the option lists above: picking an item updates the view
                    // model.
                    this.Bind(ViewModel, vm => vm.PreferedTemperature, v => v.TemperatureCell.SelectedItem)
                        .DisposeWith(disposables);
                    this.Bind(ViewModel, vm => vm.PreferedSoundLevel, v => v.SoundLevelCell.SelectedItem)
                        .DisposeWith(disposables);
                });
        }
    }
}
