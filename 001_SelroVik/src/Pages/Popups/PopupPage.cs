using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelroVik.Pages.Popups
{
    /// <summary>
    /// A popup shown over the app as a modal page: Show opens it, IsOpen stays true until it is closed.
    /// </summary>
    public abstract class PopupPage : ContentPage
    {
        protected PopupPage()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
            Shell.SetNavBarIsVisible(this, false);
        }

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Opens the popup; it always covers the whole screen, so the flag changes nothing.
        /// </summary>
        public async void Show(bool isFullScreen = false) => await OpenAsync();

        protected Task OpenAsync()
        {
            IsOpen = true;
            return Application.Current.MainPage.Navigation.PushModalAsync(this, false);
        }

        protected async Task CloseAsync()
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            var navigation = Application.Current.MainPage.Navigation;
            if (navigation.ModalStack.LastOrDefault() == this)
                await navigation.PopModalAsync(false);
        }

        /// <summary>
        /// The hardware back button closes the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _ = CloseAsync();
            return true;
        }

        /// <summary>
        /// The popup's card: a rounded frame in the middle of the screen with the views one under the other.
        /// </summary>
        protected static Frame Card(params View[] views)
        {
            var stack = new StackLayout { Spacing = 15 };
            foreach (var view in views)
                stack.Children.Add(view);
            return new Frame { Margin = new Thickness(30), CornerRadius = 8, VerticalOptions = LayoutOptions.Center, Content = stack };
        }

        protected static Style Resource(string key) =>
            Application.Current.Resources.TryGetValue(key, out var value) ? value as Style : null;
    }
}
