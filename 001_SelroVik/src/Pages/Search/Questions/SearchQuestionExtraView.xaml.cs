/*
 * Connects a search form's extra-criteria controls to the SearchRequest held by its view model,
 * using ReactiveUI bindings. The bindings are created each time the view is activated and
 * registered with the activation's disposables, so they are torn down when it deactivates. Option
 * lists and visibility flags flow one way, from view model to view. Selected values, the capacity
 * number and switch states are bound both ways, so user input is written back into SearchRequest.
 */
using System.Reactive.Disposables;
using SelroVik.ViewModels.Search.Questions;

using ReactiveUI;
using ReactiveUI.XamForms;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search.Questions;

	public partial class SearchQuestionExtraView : ReactiveContentView<SearchQuestionExtraViewModel>
	{
		/// <summary>
		/// InitializeComponent must run first because it creates the XAML-named controls
		/// (TemperaturePicker and the rest) that the binding expressions below refer to.
		/// </summary>
		public SearchQuestionExtraView()
		{
			InitializeComponent();
            // Everything in this block runs on each activation; DisposeWith ties every binding to
            // that activation, so a deactivated view stops tracking SearchRequest.
            this.WhenActivated(disposables =>
            {
                // Temperature, noise and the switches each follow one pattern: a one-way options
                // or visibility binding plus a two-way binding for the value the user picks.
                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.AvailableTemperatures,
                        v => v.TemperaturePicker.Items)
                    .DisposeWith(disposables);

                // Two-way binding: a user choice in the picker updates SelectedTemperature, and a
                // change to SelectedTemperature in the view model moves the picker.
                this.Bind(ViewModel,
                        vm => vm.SearchRequest.SelectedTemperature,
                        v => v.TemperaturePicker.SelectedItem)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.ShowTemperature,
                        v => v.TemperaturePicker.IsVisible)
                    .DisposeWith(disposables);                
                
                
                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.AvailableNoises,
                        v => v.NoisePicker.Items)
                    .DisposeWith(disposables);

                this.Bind(ViewModel,
                        vm => vm.SearchRequest.SelectedNoise,
                        v => v.NoisePicker.SelectedItem)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.ShowNoise,
                        v => v.NoisePicker.IsVisible)
                    .DisposeWith(disposables);
                
                // Floor and zone get options and selection bindings but no IsVisible binding, so
                // their visibility is not driven by SearchRequest here.
                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.AvailableFloors,
                        v => v.FloorPicker.Items)
                    .DisposeWith(disposables);

                this.Bind(ViewModel,
                        vm => vm.SearchRequest.SelectedFloor,
                        v => v.FloorPicker.SelectedItem)
                    .DisposeWith(disposables);
                
                
                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.AvailableZones,
                        v => v.ZonePicker.Items)
                    .DisposeWith(disposables);

                this.Bind(ViewModel,
                        vm => vm.SearchRequest.SelectedZone,
                        v => v.ZonePicker.SelectedItem)
                    .DisposeWith(disposables);
                
                // Capacity has only a two-way Number binding, with no option list or visibility
                // flag.
                this.Bind(ViewModel,
                        vm => vm.SearchRequest.SelectedMinCapacity,
                        v => v.CapacityPicker.Number)
                    .DisposeWith(disposables);
                
                // The four switches bind On two-way and IsVisible one-way, so a hidden switch
                // still carries its Need value.
                this.Bind(ViewModel,
                        vm => vm.SearchRequest.NeedCatering,
                        v => v.CateringSwitch.On)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.ShowCatering,
                        v => v.CateringSwitch.IsVisible)
                    .DisposeWith(disposables);
                
                
                this.Bind(ViewModel,
                        vm => vm.SearchRequest.NeedAV,
                        v => v.AVSwitch.On)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.ShowAV,
                        v => v.AVSwitch.IsVisible)
                    .DisposeWith(disposables);
                
                
                this.Bind(ViewModel,
                        vm => vm.SearchRequest.NeedPresentationAids,
                        v => v.PresentationAidSwitch.On)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.ShowPresentationAid,
                        v => v.PresentationAidSwitch.IsVisible)
                    .DisposeWith(disposables);   
                
                
                
                this.Bind(ViewModel,
                        vm => vm.SearchRequest.NeedHearingAids,
                        v => v.HearingAidSwitch.On)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                        vm => vm.SearchRequest.ShowHearingAid,
                        v => v.HearingAidSwitch.IsVisible)
                    .DisposeWith(disposables);   
            });
        }
        
        /// <summary>
        /// Chaining to this() sets up the controls and the activation bindings before ViewModel is
        /// assigned; the bindings then resolve against this view model once the view activates.
        /// </summary>
        public SearchQuestionExtraView(SearchQuestionExtraViewModel viewModel)
			: this()
		{
			ViewModel = viewModel;
		}
        
	}
