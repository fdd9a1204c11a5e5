/*
 * Extends the search bar with two bindable settings, cancel-button visibility and a search
 * background color, which XAML can set or bind; this class only stores them.
 */
using Xamarin.Forms;

namespace SelroVik.Views
{
	public class HeaderSearchBar : SearchBar
	{
		/// <summary>
		/// Defaults to true, so the cancel-button setting is on unless a page sets it false.
		/// </summary>
		public static readonly BindableProperty ShowCancelButtonProperty =
			BindableProperty.Create(nameof(ShowCancelButton), typeof(bool), typeof(HeaderSearchBar), true);

		public bool ShowCancelButton
		{
			get => (bool)GetValue(ShowCancelButtonProperty);
			set => SetValue(ShowCancelButtonProperty, value);
		}

		public static readonly BindableProperty SearchBackgroundColorProperty =
			BindableProperty.Create(nameof(SearchBackgroundColor), typeof(Color), typeof(HeaderSearchBar), null);

		public Color SearchBackgroundColor
		{
			get => (Color)GetValue(SearchBackgroundColorProperty);
			set => SetValue(SearchBackgroundColorProperty, value);
		}
	}
}
