using Xamarin.CommunityToolkit.Helpers;

namespace SelroVik.Languages
{
    /// <summary>
    /// Translated text by key, in the app's current culture (the resources the app gives
    /// LocalizationResourceManager at start-up).
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// The text for key; the key itself when it has no translation.
        /// </summary>
        public static string GetLocalizedString(string key) => LocalizationResourceManager.Current[key];
    }
}
