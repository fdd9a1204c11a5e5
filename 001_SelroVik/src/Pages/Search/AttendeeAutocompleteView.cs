using Xamarin.Forms;

namespace SelroVik.Pages.Search
{
    /// <summary>
    /// A suggestion of the colleague search box: the person's name and email.
    /// </summary>
    public class AttendeeAutocompleteView : ContentView
    {
        public AttendeeAutocompleteView()
        {
            var name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, "DisplayName");
            var email = new Label { FontSize = 12 };
            email.SetBinding(Label.TextProperty, "Email");
            Content = new StackLayout { Padding = new Thickness(10, 5), Children = { name, email } };
        }
    }
}
