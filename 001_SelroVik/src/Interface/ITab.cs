namespace SelroVik.Interface
{
    /// <summary>
    /// A sub-tab of a tab page, chosen by the "tab=" value of a route.
    /// </summary>
    public interface ITab
    {
        string Key { get; }
    }
}
