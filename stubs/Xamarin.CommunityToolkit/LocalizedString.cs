// Stand-in for Xamarin.CommunityToolkit.Helpers.LocalizedString (Xamarin.CommunityToolkit): a text made by a function,
// made again (Localized raises PropertyChanged) whenever LocalizationResourceManager.Current changes culture.
using System;
using System.ComponentModel;

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizedString : INotifyPropertyChanged
    {
        private readonly Func<string> _generator;

        public LocalizedString(Func<string> generator)
        {
            _generator = generator;

            // The manager lives for the whole app: it holds this string only weakly, so the string can be collected.
            var self = new WeakReference<LocalizedString>(this);
            PropertyChangedEventHandler handler = null;
            handler = (sender, e) =>
            {
                if (self.TryGetTarget(out var target))
                    target.PropertyChanged?.Invoke(target, new PropertyChangedEventArgs(nameof(Localized)));
                else
                    LocalizationResourceManager.Current.PropertyChanged -= handler;
            };
            LocalizationResourceManager.Current.PropertyChanged += handler;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Localized => _generator();
    }
}
