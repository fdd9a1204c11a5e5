/*
 * Looks up localized strings from a resource type for one culture, lowercasing keys and ignoring
 * case. The indexer is for bindings and falls back to the key, while GetLocalizedString returns
 * the lookup result unchanged. A culture-change message swaps the culture and raises "Item" so
 * bound indexer values refresh.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace ZallaRa.Resources
{
    public class LocalizedResources : INotifyPropertyChanged
    {
        private readonly ResourceManager ResourceManager;

        private CultureInfo CurrentCultureInfo;

        /// <summary>
        /// A null or empty key gives ""; an unknown key such as "Save" displays as "Save".
        /// </summary>
        public string this[string key] { get { return 
                    string.IsNullOrEmpty(key) ? "" : ResourceManager.GetString(key.ToLower(), CurrentCultureInfo) ?? key;
            } }

        public LocalizedResources(Type resource, string language=null) : this(resource, string.IsNullOrEmpty(language) ? CultureInfo.CurrentCulture : new CultureInfo(language)) { }

        public LocalizedResources(Type resource, CultureInfo cultureInfo)
        {
            CurrentCultureInfo = cultureInfo;
            ResourceManager = new ResourceManager(resource);
            ResourceManager.IgnoreCase = true;
            // Only messages sent under the empty message name reach OnCultureChanged.
            Xamarin.Forms.MessagingCenter.Subscribe<object, CultureChangedMessage>(this, string.Empty, OnCultureChanged);
        }

        void OnCultureChanged(object s, CultureChangedMessage ccm)
        {
            CurrentCultureInfo = ccm.NewCultureInfo;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
        }

        // allow access by key without bindings
        public string GetLocalizedString(string key) {
            return ResourceManager.GetString(key.ToLower(), CurrentCultureInfo);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
