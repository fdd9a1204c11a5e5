/*
 * Lets code reach a view's shared view model through one property.
 */
using ZallaRa.ViewModels;

namespace ZallaRa.Interface
{
	public interface IView
	{
		SharedBaseViewModel ViewModel { get; }
	}
}
