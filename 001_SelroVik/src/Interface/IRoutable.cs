namespace SelroVik.Interface
{
    /// <summary>
    /// A tab or tab view that AppContainer finds by its route.
    /// </summary>
    public interface IRoutable
    {
        string Route { get; }

        bool IsMore { get; }
    }
}
