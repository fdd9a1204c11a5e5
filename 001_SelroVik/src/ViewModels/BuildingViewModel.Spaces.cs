using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.ViewModels.Spaces;
using ZallaRa.Models;
using ZallaRa.Services;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// The spaces of a building, from the API's space list of the building's node.
    /// </summary>
    public partial class BuildingViewModel
    {
        private Task<ResponseModel> _spacesLoad;

        public ObservableCollection<SpaceViewModel> Spaces { get; } = new ObservableCollection<SpaceViewModel>();

        /// <summary>
        /// Loads the spaces once; force loads them again. A failed load is tried again on the next call.
        /// </summary>
        public Task<ResponseModel> LoadSpacesAsync(bool force = false)
        {
            if (force || _spacesLoad == null || (_spacesLoad.IsCompleted && !_spacesLoad.Result.IsSuccessful))
                _spacesLoad = FetchSpacesAsync();
            return _spacesLoad;
        }

        private async Task<ResponseModel> FetchSpacesAsync()
        {
            var response = await IBSSAPIService.GetAllSpacesAsync(BuildingId);
            if (response.IsSuccessful && response.Model != null)
            {
                Spaces.Clear();
                foreach (var space in response.Model.Where(s => !string.IsNullOrEmpty(s.Space_Id)))
                    Spaces.Add(new SpaceViewModel(space, this));
            }
            return response;
        }
    }
}
