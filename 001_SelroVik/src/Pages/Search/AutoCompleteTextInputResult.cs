using Xamarin.Forms;

namespace SelroVik.Pages.Search
{
    /// <summary>
    /// Holds a text input whose suggestions open over what lies below it: it shows its ExpandingContent.
    /// </summary>
    public class AutoCompleteTextInputResult : ContentView
    {
        public static readonly BindableProperty ExpandingContentProperty = BindableProperty.Create(nameof(ExpandingContent), typeof(View), typeof(AutoCompleteTextInputResult),
            propertyChanged: (b, o, n) => ((AutoCompleteTextInputResult)b).Content = (View)n);

        public View ExpandingContent
        {
            get => (View)GetValue(ExpandingContentProperty);
            set => SetValue(ExpandingContentProperty, value);
        }
    }
}
