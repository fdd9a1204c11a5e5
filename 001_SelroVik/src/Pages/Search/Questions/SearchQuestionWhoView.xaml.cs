/*
 * Drives the attendee-picking step of a search. It has an autocomplete box, a recent-search list
 * and a favourite-colleagues list, all bound to SearchQuestionWhoViewModel. Picks from the lists
 * and the box are collected in the view model's SearchRequest.SelectedColleagues, and the handlers
 * avoid adding an attendee twice. A pick from the box is also recorded as a recent search and
 * becomes the only selected row in the recent list. The favourite button on a row toggles that
 * attendee's favourite state through the view model.
 */
using System;
using System.Reactive.Disposables;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Search.Questions;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using System.Linq;

namespace SelroVik.Pages.Search.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchQuestionWhoView : ReactiveContentView<SearchQuestionWhoViewModel>
    {
        /// <summary>
        /// Only loads the XAML. Bindings exist only when the view-model overload is used.
        /// </summary>
        public SearchQuestionWhoView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Bindings are created on each activation and disposed when the view deactivates.
        /// </summary>
        public SearchQuestionWhoView(SearchQuestionWhoViewModel viewModel) : this()
        {
            this.ViewModel = viewModel;

            // Setup binding for the UI
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(this.ViewModel,
                                vm => vm.AutoCompleteSource,
                                v => v.AutoCompleteAttendees.DataSource)
                    .DisposeWith(disposables);

                this.Bind(this.ViewModel,
                          vm => vm.SearchText,
                          v => v.AutoCompleteAttendees.Text)
                    .DisposeWith(disposables);

                this.OneWayBind(this.ViewModel,
                                vm => vm.RecentSearchSource,
                                v => v.RecentSearchList.ItemsSource)
                    .DisposeWith(disposables);

                this.OneWayBind(this.ViewModel,
                                vm => vm.FavouriteColleagues,
                                v => v.FavouriteList.ItemsSource)
                    .DisposeWith(disposables);

                // The button runs SearchDirectory with the current SearchText as its parameter.
                this.BindCommand(this.ViewModel,
                                 vm => vm.SearchDirectory,
                                 v => v.SearchDirectoryButton,
                                 vm => vm.SearchText)
                    .DisposeWith(disposables);
            });
        }

        private async void Favourite_Clicked(object sender, EventArgs e)
        {
            // The row's BindingContext identifies the attendee. Any other context is ignored.
            var item = ((Element)sender)?.BindingContext;
            
            if (item is not AttendeeViewModel attendee)
                return;

            // The current IsFavourite value picks the call, so each click flips the state.
            if (attendee.IsFavourite)
                await this.ViewModel!.RemoveFavourite(attendee);
            else
                await this.ViewModel!.AddFavourite(attendee);
        }

        private void List_OnSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // Clear the AutoComplete Box selection after a choice has been made
            this.AutoCompleteAttendees.SelectedItem = null;
            
            // Only the first added and first removed items are handled. A change touching several
            // rows affects at most one of each.
            AttendeeViewModel? selectedEntry = e.AddedItems.FirstOrDefault() as AttendeeViewModel;
            AttendeeViewModel? clearedEntry = e.RemovedItems.FirstOrDefault() as AttendeeViewModel;

            if(this.ViewModel is null)
                return;

            // Contains guards against adding the same attendee twice.
            if (selectedEntry is not null &&
                this.ViewModel.SearchRequest.SelectedColleagues.Contains(selectedEntry) == false)
            {
                this.ViewModel.SearchRequest.SelectedColleagues.Add(selectedEntry);
            }

            if (clearedEntry is not null)
            {
                this.ViewModel.SearchRequest.SelectedColleagues.Remove(clearedEntry);
            }
        }

        private async void AutoCompleteAttendees_OnSelectionChanged(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            AttendeeViewModel? attendee = this.AutoCompleteAttendees.SelectedItem as AttendeeViewModel;

            if (attendee is null)
                return;

            // The box is emptied straight after a pick, so it is ready for the next search.
            this.AutoCompleteAttendees.SelectedItem = null;

            await this.ViewModel!.AddRecentSearch(attendee);

            // The new attendee becomes the only selected row in the recent list.
            this.RecentSearchList.SelectedItems.Clear();
            this.RecentSearchList.SelectedItems.Add(attendee);
            
            if(this.ViewModel.SearchRequest.SelectedColleagues.Contains(attendee) == false)
                this.ViewModel.SearchRequest.SelectedColleagues.Add(attendee);

            // Favourite selections are cleared after an autocomplete pick. SelectedColleagues
            // itself is left unchanged.
            this.FavouriteList.SelectedItems.Clear();
        }
    }
}
