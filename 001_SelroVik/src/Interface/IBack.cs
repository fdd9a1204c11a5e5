/*
 * Declares a two-method contract, Back and Disappearing, for implementing types.
 */
namespace SelroVik.Interface {

    public interface IBack {
        void Back();

        void Disappearing();
    }
}
