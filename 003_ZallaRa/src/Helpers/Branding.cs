namespace ZallaRa.Helpers
{
    /// <summary>
    /// Picks the branding images from the device's OEM mode: mode 0 is the app's own branding, any
    /// other mode also shows the client's image.
    /// </summary>
    public static class Branding
    {
        public static bool GetClientImageVisibility(int oemMode) => oemMode != 0;

        public static string GetClientImage(string clientImageUri, int oemMode) => GetClientImageVisibility(oemMode) ? clientImageUri : null;

        public static string GetBrandImage(string brandImageUri, int oemMode) => brandImageUri;
    }
}
