/*
 * Keeps one UserPreferences object for the signed-in user, stored as JSON in the device
 * preferences under a key made from the lower-cased user name. RefreshUserPreferences reloads that
 * object and falls back to defaults when nothing is stored. It then refills the two DynamicData
 * source lists that mirror favourite equipment and colleagues, and reorders AllCards from the
 * saved card settings. RefreshCards then copies the visible cards into Cards, so Initialize runs
 * the two in that order. Every setter goes through Save, which applies the change and rewrites the
 * whole JSON at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using Newtonsoft.Json;
using SelroVik.Cards;
using SelroVik.Helpers;
using SelroVik.Services.Interface;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Search;
using Xamarin.Essentials;
using ZallaRa.Models;
using ZallaRa.Resources;

namespace SelroVik.Services
{
    /// <summary>
    /// The signed-in user's preferences: notification channels, environment, working hours, favourites, default
    /// building and floor, search mode, diagnostics and the home cards (which, in which order). They are kept on
    /// the device for each user; a setter saves at once. Favourite equipment is set on the server
    /// (BuildingViewModel.SetFavouriteEquipment), which also records it here.
    /// </summary>
    public class PreferenceService : IPreferenceService
    {
        /// <summary>
        /// Replaced as a whole on every refresh; the getters always read the current instance, and
        /// the setters write to it.
        /// </summary>
        private UserPreferences _prefs = new UserPreferences();
        /// <summary>
        /// Mirrors _prefs.FavouriteEquipments for subscribers; RefreshUserPreferences refills it
        /// and SetFavouriteEquipment keeps it in step.
        /// </summary>
        private readonly SourceList<string> _favouriteEquipments = new SourceList<string>();
        private readonly SourceList<PersonModel> _favouriteColleagues = new SourceList<PersonModel>();

        public PreferenceService()
        {
            // A fixed set of card instances; this order is the default for cards that have no
            // saved setting, and ApplyCardSettings only moves these instances.
            AllCards = new ObservableCollection<ICard>
            {
                new DifferentLocationCard(),
                new AnnouncementsCard(),
                new MySpaceCard(),
                new WhatsNextCard(),
                new SearchShortcutCard(),
                new BuildingInfoCard(),
                new BuildingKPIsCard(),
                new TasksInfoCard(),
                new BuildingMapCard()
            };
            // The first entry has no number and stands for "any"; the getters fall back to it. The
            // loop adds 18 to 25 °C inclusive, eight values, so there are nine entries.
            AvailableTemperatureValues = new List<ValueOption> { new ValueOption(AppResources.Env_Any) };
            for (var degrees = 18; degrees <= 25; degrees++)
                AvailableTemperatureValues.Add(new ValueOption($"{degrees} °C", degrees));
            AvailableSoundLevelValues = new List<ValueOption> { new ValueOption(AppResources.Env_Any) };
            // Steps of 10 give 30, 40, 50, 60 and 70 dB, five values after the "any" entry.
            for (var decibels = 30; decibels <= 70; decibels += 10)
                AvailableSoundLevelValues.Add(new ValueOption($"{decibels} dB", decibels));
        }

        public ObservableCollection<ICard> Cards { get; } = new ObservableCollection<ICard>();
        public ObservableCollection<ICard> AllCards { get; }

        /// <summary>
        /// A new user gets InApp | Push for every channel (UserPreferences defaults).
        /// </summary>
        public NotificationOption Buildings { get => _prefs.Buildings; set => Save(() => _prefs.Buildings = value); }
        public NotificationOption Safety { get => _prefs.Safety; set => Save(() => _prefs.Safety = value); }
        public NotificationOption Visitors { get => _prefs.Visitors; set => Save(() => _prefs.Visitors = value); }
        public NotificationOption Tasks { get => _prefs.Tasks; set => Save(() => _prefs.Tasks = value); }
        public NotificationOption Bookings { get => _prefs.Bookings; set => Save(() => _prefs.Bookings = value); }

        public List<ValueOption> AvailableTemperatureValues { get; }
        public List<ValueOption> AvailableSoundLevelValues { get; }

        public ValueOption PreferedTemperature
        {
            // A stored value that matches no option, such as 30 outside 18–25, yields the first
            // entry.
            get => AvailableTemperatureValues.FirstOrDefault(v => v.Value == _prefs.Temperature) ?? AvailableTemperatureValues[0];
            // A null option stores null.
            set => Save(() => _prefs.Temperature = value?.Value);
        }

        public ValueOption PreferedSoundLevel
        {
            get => AvailableSoundLevelValues.FirstOrDefault(v => v.Value == _prefs.SoundLevel) ?? AvailableSoundLevelValues[0];
            set => Save(() => _prefs.SoundLevel = value?.Value);
        }

        public int ShareLocation { get => _prefs.ShareLocation; set => Save(() => _prefs.ShareLocation = value); }
        public int SyncBookings { get => _prefs.SyncBookings; set => Save(() => _prefs.SyncBookings = value); }

        public TimeSpan UserStartTime { get => _prefs.UserStartTime; set => Save(() => _prefs.UserStartTime = value); }
        public TimeSpan UserEndTime { get => _prefs.UserEndTime; set => Save(() => _prefs.UserEndTime = value); }

        /// <summary>
        /// Both lists are the live lists inside _prefs; a change made through them is written only
        /// when some later Save serializes _prefs.
        /// </summary>
        public List<string> FavouriteSpaces => _prefs.FavouriteSpaces;
        public List<string> FavouriteAmenities => _prefs.FavouriteAmenities;
        /// <summary>
        /// Connect gives each subscriber the current items first, then every later change.
        /// </summary>
        public IObservable<IChangeSet<string>> FavouriteEquipments => _favouriteEquipments.Connect();
        public IObservable<IChangeSet<PersonModel>> FavouriteColleagues => _favouriteColleagues.Connect();
        /// <summary>
        /// The stored list itself, unlike the observable stream above.
        /// </summary>
        public List<PersonModel> FavouriteColleaguesList => _prefs.FavouriteColleagues;

        public SearchResultMode DefaultSearchResultMode { get => _prefs.DefaultSearchResultMode; set => Save(() => _prefs.DefaultSearchResultMode = value); }
        public int DefaultBuilding { get => _prefs.DefaultBuilding; set => Save(() => _prefs.DefaultBuilding = value); }
        public int? DefaultFloor { get => _prefs.DefaultFloor; set => Save(() => _prefs.DefaultFloor = value); }

        /// <summary>
        /// Preferences must load first, because RefreshCards filters on the IsVisible values that
        /// ApplyCardSettings sets.
        /// </summary>
        public async Task<bool> Initialize()
        {
            await RefreshUserPreferences();
            await RefreshCards();
            return true;
        }

        /// <summary>
        /// Reads the signed-in user's preferences.
        /// </summary>
        public Task RefreshUserPreferences()
        {
            // The key is read at call time, so after a different user signs in this must run again
            // to load that user's values.
            var json = Preferences.Get(Key, null);
            // A missing key and JSON that deserializes to null both give the defaults. Properties
            // absent from the JSON keep their initializer values.
            _prefs = (json == null ? null : JsonConvert.DeserializeObject<UserPreferences>(json)) ?? new UserPreferences();
            // Logging follows the stored setting on every refresh.
            Errors.IsLoggingEnabled = _prefs.DiagnosticsLogging;
            // Edit sends the clear and the refill to subscribers as one change set.
            _favouriteEquipments.Edit(list =>
            {
                list.Clear();
                // A copy: the change set keeps the list it was given, and observers on another thread read it later.
                list.AddRange(_prefs.FavouriteEquipments.ToList());
            });
            _favouriteColleagues.Edit(list =>
            {
                list.Clear();
                // The colleague list gets the same copy, holding the same PersonModel instances as
                // _prefs.
                list.AddRange(_prefs.FavouriteColleagues.ToList());
            });
            // Card visibility and order come from the _prefs just loaded.
            ApplyCardSettings();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows and orders the cards as the user left them.
        /// </summary>
        private void ApplyCardSettings()
        {
            // With no saved layout, every card is visible and keeps the constructor order.
            var order = _prefs.Cards ?? new List<CardSetting>();
            foreach (var card in AllCards)
                card.IsVisible = order.FirstOrDefault(s => s.Name == card.GetType().Name)?.IsVisible ?? true;
            var sorted = AllCards
                .OrderBy(card => order.FindIndex(s => s.Name == card.GetType().Name) is var i && i < 0 ? int.MaxValue : i)
                .ToList();
            // Moving in place lets bindings see moves rather than a reset. Step i brings sorted[i]
            // to position i, and the positions before it are already settled.
            for (var i = 0; i < sorted.Count; i++)
            {
                var index = AllCards.IndexOf(sorted[i]);
                if (index != i)
                    AllCards.Move(index, i);
            }
        }

        /// <summary>
        /// Lists on the home screen, in their order, the cards the user shows; each card's template hides it
        /// while it has nothing to show or the rights don't allow it.
        /// </summary>
        public Task RefreshCards()
        {
            // Rebuilt from AllCards' current order and visibility, so a change there shows only
            // after this call.
            Cards.Clear();
            foreach (var card in AllCards.Where(c => c.IsVisible))
                Cards.Add(card);
            return Task.CompletedTask;
        }

        public Task SaveCardSettings()
        {
            // Saves each card's name and visibility in AllCards' current order; reorder or toggle
            // in AllCards before calling this.
            Save(() => _prefs.Cards = AllCards.Select(c => new CardSetting { Name = c.GetType().Name, IsVisible = c.IsVisible }).ToList());
            return Task.CompletedTask;
        }

        /// <summary>
        /// Brings every card up to date for the building.
        /// </summary>
        public async Task UpdateCards(BuildingViewModel selectedBuilding)
        {
            // A snapshot, so moves in AllCards while a card awaits don't break the loop. Cards
            // update one at a time, and a failing card is logged without stopping the rest.
            foreach (var card in AllCards.ToList())
            {
                try
                {
                    await card.Update(selectedBuilding);
                }
                catch (Exception e)
                {
                    Errors.Log(e);
                }
            }
            // Cards is rebuilt after every card has updated.
            await RefreshCards();
        }

        public Task UpdateDiagnosticsPrefs(bool value)
        {
            Save(() => _prefs.DiagnosticsLogging = value);
            return Task.CompletedTask;
        }

        public Task AddFavouriteColleague(string email, string firstname, string lastname, string displayname)
        {
            // E-mails are compared ignoring case; an existing colleague is left as it is, with
            // names not updated.
            if (!_prefs.FavouriteColleagues.Any(p => string.Equals(p.Email, email, StringComparison.InvariantCultureIgnoreCase)))
            {
                var person = new PersonModel(email, firstname, lastname, displayname);
                // The same instance goes into both lists, so the one found by
                // RemoveFavouriteColleague is the one removed from the observable list.
                Save(() => _prefs.FavouriteColleagues.Add(person));
                _favouriteColleagues.Add(person);
            }
            return Task.CompletedTask;
        }

        public Task RemoveFavouriteColleague(string email)
        {
            var person = _prefs.FavouriteColleagues.FirstOrDefault(p => string.Equals(p.Email, email, StringComparison.InvariantCultureIgnoreCase));
            if (person != null)
            {
                Save(() => _prefs.FavouriteColleagues.Remove(person));
                _favouriteColleagues.Remove(person);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Records equipment the user made a favourite, or no longer one, on the server.
        /// </summary>
        public void SetFavouriteEquipment(string equipId, bool isFavourite)
        {
            // For a removal, SetFavourite returns the stored spelling, which may differ in case
            // from equipId, so the observable list loses the same string it holds.
            var changed = SetFavourite(_prefs.FavouriteEquipments, equipId, isFavourite);
            if (changed != null && isFavourite)
                _favouriteEquipments.Add(changed);
            else if (changed != null)
                _favouriteEquipments.Remove(changed);
        }

        /// <summary>
        /// Records a space the user made a favourite, or no longer one.
        /// </summary>
        public void SetFavouriteSpace(string spaceId, bool isFavourite) => SetFavourite(_prefs.FavouriteSpaces, spaceId, isFavourite);

        /// <summary>
        /// Adds the id to the saved favourites, or removes it (in any case); the id added or removed, or null when
        /// the list already was so.
        /// </summary>
        private string SetFavourite(List<string> favourites, string id, bool isFavourite)
        {
            // Ids are compared ignoring case, so "AB1" and "ab1" count as one favourite.
            var known = favourites.FirstOrDefault(f => string.Equals(f, id, StringComparison.InvariantCultureIgnoreCase));
            if (isFavourite && known == null)
            {
                // Save runs only when the list changes; a request that changes nothing writes
                // nothing and returns null.
                Save(() => favourites.Add(id));
                return id;
            }
            if (!isFavourite && known != null)
            {
                Save(() => favourites.Remove(known));
                return known;
            }
            return null;
        }

        /// <summary>
        /// Lower-cased, so user names that differ only in case share stored preferences.
        /// </summary>
        private static string Key => "UserPreferences:" + (App.User?.Username ?? string.Empty).ToLowerInvariant();

        private void Save(Action change)
        {
            // The change runs before serializing; if it throws, nothing is written.
            change();
            Preferences.Set(Key, JsonConvert.SerializeObject(_prefs));
        }

        /// <summary>
        /// A card is known by its class's short name, so renaming a card class drops its saved
        /// setting.
        /// </summary>
        private class CardSetting
        {
            public string Name { get; set; }
            public bool IsVisible { get; set; }
        }

        /// <summary>
        /// The stored JSON's shape. Initializers supply defaults for new users and for absent
        /// properties; Cards has none, so null means no saved layout.
        /// </summary>
        private class UserPreferences
        {
            public NotificationOption Buildings { get; set; } = NotificationOption.InApp | NotificationOption.Push;
            public NotificationOption Safety { get; set; } = NotificationOption.InApp | NotificationOption.Push;
            public NotificationOption Visitors { get; set; } = NotificationOption.InApp | NotificationOption.Push;
            public NotificationOption Tasks { get; set; } = NotificationOption.InApp | NotificationOption.Push;
            public NotificationOption Bookings { get; set; } = NotificationOption.InApp | NotificationOption.Push;
            public int? Temperature { get; set; }
            public int? SoundLevel { get; set; }
            public int ShareLocation { get; set; }
            public int SyncBookings { get; set; }
            /// <summary>
            /// Working hours default to 09:00–17:00.
            /// </summary>
            public TimeSpan UserStartTime { get; set; } = new TimeSpan(9, 0, 0);
            public TimeSpan UserEndTime { get; set; } = new TimeSpan(17, 0, 0);
            public List<string> FavouriteSpaces { get; set; } = new List<string>();
            public List<string> FavouriteAmenities { get; set; } = new List<string>();
            public List<string> FavouriteEquipments { get; set; } = new List<string>();
            public List<PersonModel> FavouriteColleagues { get; set; } = new List<PersonModel>();
            public SearchResultMode DefaultSearchResultMode { get; set; }
            public int DefaultBuilding { get; set; }
            public int? DefaultFloor { get; set; }
            public bool DiagnosticsLogging { get; set; }
            public List<CardSetting> Cards { get; set; }
        }
    }
}
