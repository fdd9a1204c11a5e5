using SelroVik.Pages.Popups;
using SelroVik.Services;
using SelroVik.ViewModels.Tasks;
using SelroVik.Views.Map;
using ZallaRa.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Tasks
{
    [QueryProperty(nameof(TaskId), "id")]
    [QueryProperty(nameof(SpaceId), "sp")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskDetailPage : ContentPage
    {
        /// <summary>
        /// Raw "id" query value; it is parsed as an integer only in OnAppearing, not when set.
        /// </summary>
        private string _taskId;
        private string _spaceId;

        public string TaskId
        {
            get => _taskId;
            set
            {
                _taskId = value;
            }
        }

        public string SpaceId
        {
            get
            {
                return _spaceId;
            }
            set
            {
                // The "sp" value is unescaped before storage, so "A%201" is kept as "A 1" and
                // passed in that form to the view model.
                _spaceId = System.Uri.UnescapeDataString(value);
            }
        }

        public TaskDetailPage()
        {
            InitializeComponent();
            // A view model with no data is set first, so OnAppearing has a TaskViewModel whose
            // IsBusy it can set before any task is loaded.
            BindingContext = new TaskViewModel(null, null);
        }

        protected override async void OnAppearing()
        {
            ((TaskViewModel)BindingContext).IsBusy = true;
            base.OnAppearing();

            // An empty or non-numeric id such as "abc" skips the fetch and only loads the map over
            // the current view model.
            if (!string.IsNullOrEmpty(this.TaskId) && int.TryParse(this.TaskId, out int taskid))
            {
                var response = await IBSSAPIService.GetTaskAsync(BuildingService.Instance.SelectedBuilding.BuildingId, taskid);
                // On failure the error is shown, the map still loads and busy is cleared; the
                // early return keeps the old view model.
                if (!response.IsSuccessful)
                {
                    await App.HandleError(response, PopupType.Warning);
                    await mapView.LoadMap(MapContext.Spaces, null);
                    ((TaskViewModel)BindingContext).IsBusy = false;
                    return;
                }
                // The view model is refreshed before it replaces the binding context, and the
                // final IsBusy reset then applies to it.
                var tvm = new TaskViewModel(response.Model, this.SpaceId);
                tvm.RefreshCommand.Execute(null);
                BindingContext = tvm;

            }

         await  mapView.LoadMap(MapContext.Spaces, null);

            ((TaskViewModel)BindingContext).IsBusy = false;

            
        }

        /// <summary>
        /// Chaining to the parameterless constructor builds the XAML first, then the supplied
        /// context replaces the empty view model.
        /// </summary>
        public TaskDetailPage(object context):this()
        {
         
            BindingContext = context;
        }

      
    }
}
