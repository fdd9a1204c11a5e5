/*
 * Classifies a space, with None as value zero and so the default.
 */
namespace SelroVik.ViewModels.Spaces
{
    public enum SpaceClass
    {
        None,
        Work,
        Support,
        Amenity
    }
}
