namespace SelroVik.Resources
{
    /// <summary>
    /// The texts of the app's error popups (ErrorResources.resx), read through App.ErrorResources.
    /// </summary>
    public static class ErrorResources
    {
    }
}
