using Xamarin.Forms;

namespace SelroVik.Views
{
    /// <summary>
    /// The app's Shell type, the base of AppShell, with the background colour of a selected item.
    /// </summary>
    public class CustomShell : Shell
    {
        public static readonly BindableProperty SelectedItemBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedItemBackgroundColor), typeof(Color), typeof(CustomShell), Color.Default);

        public Color SelectedItemBackgroundColor
        {
            get => (Color)GetValue(SelectedItemBackgroundColorProperty);
            set => SetValue(SelectedItemBackgroundColorProperty, value);
        }
    }
}
