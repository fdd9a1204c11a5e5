using ZallaRa.ViewModels;

namespace ZallaRa.Interface
{
	/// <summary>
	/// The protected members have empty default bodies, so implementers need not override them.
	/// </summary>
	public interface IView
	{
		SharedBaseViewModel ViewModel { get; }

		protected void OnParentPageSet() { }
		protected void OnPopulated() { }
		protected void OnUpdated() { }
	}
}
