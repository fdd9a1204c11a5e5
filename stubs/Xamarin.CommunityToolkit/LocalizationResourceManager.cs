// Stand-in for Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager (Xamarin.CommunityToolkit): the one
// source of translated text for {xct:Translate} bindings ("[key]" on Current). The app hands it its resources with
// Init; changing CurrentCulture makes every binding read its text again.
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        private ResourceManager _resourceManager;
        private CultureInfo _currentCulture;

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        private LocalizationResourceManager()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Init(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
            Refresh();
        }

        public void Init(ResourceManager resourceManager, CultureInfo initialCulture)
        {
            _resourceManager = resourceManager;
            CurrentCulture = initialCulture;
        }

        /// <summary>The culture texts are read in; until set, the thread's current UI culture.</summary>
        public CultureInfo CurrentCulture
        {
            get => _currentCulture ?? CultureInfo.CurrentUICulture;
            set
            {
                _currentCulture = value;
                Refresh();
            }
        }

        /// <summary>
        /// The text for key in the current culture; the key itself when there is no such text, or before Init.
        /// </summary>
        public string this[string key] =>
            string.IsNullOrEmpty(key) ? string.Empty : _resourceManager?.GetString(key, _currentCulture) ?? key;

        // A null property name tells bindings that every value, the indexer's included, may have changed.
        private void Refresh() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }
}
