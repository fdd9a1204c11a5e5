using System;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using SelroVik.Pages.Popups;
using Xamarin.Forms;

namespace SelroVik.DEBUG.ViewModels
{
    /// <summary>
    /// The DEBUG pages' commands: open a page by its type name, open a route or an app link, show a test popup;
    /// and a sample text for the HTML viewer.
    /// </summary>
    public class DEBUGSettingsViewModel : ReactiveObject
    {
        public DEBUGSettingsViewModel()
        {
            GoToPageCommand = ReactiveCommand.CreateFromTask<string>(GoToPageAsync);
            GoToURICommand = ReactiveCommand.CreateFromTask<string>(GoToUriAsync);
            PopupCommand = ReactiveCommand.CreateFromTask(() => App.DisplayPopup("Popup Test", "This is a test popup.", PopupType.Normal));
        }

        public string HtmlTest => "<h1>Heading</h1><p>A paragraph with <b>bold</b>, <i>italic</i> and a <a href=\"https://www.vendor.example\">link</a>.</p><ul><li>One</li><li>Two</li></ul>";

        public ReactiveCommand<string, Unit> GoToPageCommand { get; }
        public ReactiveCommand<string, Unit> GoToURICommand { get; }
        public ReactiveCommand<Unit, bool> PopupCommand { get; }

        /// <summary>
        /// Pushes a new page of the app's type with that full name.
        /// </summary>
        private static Task GoToPageAsync(string typeName)
        {
            var type = typeof(App).Assembly.GetType(typeName, true);
            return Shell.Current.Navigation.PushAsync((Page)Activator.CreateInstance(type));
        }

        /// <summary>
        /// A link in the app's scheme opens as a link; anything else is a route (see AppShell.GoToPage).
        /// </summary>
        private static Task GoToUriAsync(string uri)
        {
            if (Uri.TryCreate(uri, UriKind.Absolute, out var link) && link.Scheme == App.UriScheme)
                return App.NavigateByURI(link);
            return App.Navigate(uri, true);
        }
    }
}
