namespace SelroVik.Interface
{
    /// <summary>
    /// Marks the pages shown as tabs of AppContainer.
    /// </summary>
    public interface ITabPage
    {
    }
}
