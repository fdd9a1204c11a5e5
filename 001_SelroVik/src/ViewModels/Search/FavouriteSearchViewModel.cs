using ZallaRa.Enum;

namespace SelroVik.ViewModels.Search
{
    /// <summary>
    /// The favourites tab: which of its kinds of favourite (spaces, colleagues, equipment) the user's rights show.
    /// The rights are read when the tab is built.
    /// </summary>
    public class FavouriteSearchViewModel : ReactiveViewModel
    {
        public bool IsSpacesVisible { get; } = AppRights.CheckRight(SpaceRights.IsFavourite);

        public bool IsColleaguesVisible { get; } = AppRights.CheckRight(UsersRights.Full);

        public bool IsEquipmentVisible { get; } = AppRights.CheckRight(EquipmentRights.FavEquipment);
    }
}
