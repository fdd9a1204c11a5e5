/*
 * Contract for the user's preferences: dashboard cards, notification channels per category,
 * preferred values chosen from the offered option lists, working hours, favourites, and default
 * search, building and floor. Favourite equipment and colleagues come as DynamicData change
 * streams, and colleagues are also offered as a plain list, while spaces and amenities are plain
 * lists. Initialize returns a success flag, and the refresh, save, update and favourite methods
 * are awaitable.
 */
using DynamicData;
using SelroVik.Cards;
using SelroVik.Helpers;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Search;
using ZallaRa.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace SelroVik.Services.Interface
{
    public interface IPreferenceService
    {
        ObservableCollection<ICard> Cards { get; }
        ObservableCollection<ICard> AllCards { get; }

        NotificationOption Buildings { get; set; }
        NotificationOption Safety { get; set; }
        NotificationOption Visitors { get; set; }
        NotificationOption Tasks { get; set; }
        NotificationOption Bookings { get; set; }

        List<ValueOption> AvailableTemperatureValues { get; }
        List<ValueOption> AvailableSoundLevelValues { get; }

        ValueOption PreferedTemperature { get; set; }
        ValueOption PreferedSoundLevel { get; set; }
        int ShareLocation { get; set; }

        int SyncBookings { get; set; }

        TimeSpan UserStartTime { get; set; }
        TimeSpan UserEndTime { get; set; }

        List<string> FavouriteSpaces { get; }
        List<string> FavouriteAmenities { get; }
        IObservable<IChangeSet<string>> FavouriteEquipments { get; }
        IObservable<IChangeSet<PersonModel>> FavouriteColleagues { get; }
        List<PersonModel> FavouriteColleaguesList { get; }

        SearchResultMode DefaultSearchResultMode { get; set; }

        int DefaultBuilding { get; set; }

        /// <summary>
        /// Nullable, so a default floor can be absent, while DefaultBuilding always holds an int.
        /// </summary>
        int? DefaultFloor { get; set; }

        Task<bool> Initialize();

        Task RefreshUserPreferences();
        Task RefreshCards();
        Task SaveCardSettings();
        Task UpdateCards(BuildingViewModel selectedBuilding);

        Task UpdateDiagnosticsPrefs(bool value);

        Task AddFavouriteColleague(string email, string firstname, string lastname, string displayname);
        Task RemoveFavouriteColleague(string email);
    }

    /// <summary>
    /// Flags, so channels combine bitwise: InApp | Push is 1 + 4 = 5, and None, zero, means no
    /// channel is set.
    /// </summary>
    [Flags]
    public enum NotificationOption
    {
        None = 0,
        InApp = 1,
        Email = 2,
        Push = 4
    }
}
