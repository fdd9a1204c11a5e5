using Xamarin.Forms;

namespace SelroVik.Pages.Search
{
    /// <summary>
    /// A colleague row of the recent and favourite lists: name, email and company.
    /// </summary>
    public class AttendeeSearchCell : ContentView
    {
        public AttendeeSearchCell()
        {
            var name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, "DisplayName");
            var email = new Label { FontSize = 12 };
            email.SetBinding(Label.TextProperty, "Email");
            var company = new Label { FontSize = 12 };
            company.SetBinding(Label.TextProperty, "Company");
            Content = new StackLayout { Padding = new Thickness(16, 8), Spacing = 2, Children = { name, email, company } };
        }
    }
}
