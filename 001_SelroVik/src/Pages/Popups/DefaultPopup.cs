using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelroVik.Pages.Popups
{
    /// <summary>
    /// The app's message popup: a title and a message with an accept button and, when asked, a cancel button.
    /// </summary>
    public class DefaultPopup : PopupPage
    {
        private readonly TaskCompletionSource<bool> _result = new TaskCompletionSource<bool>();

        private DefaultPopup(string title, string message, PopupType type, string acceptButton, string cancelButton, bool showCancel)
        {
            Title = title;
            var accept = new Button { Text = acceptButton, Style = Resource("ButtonPrimary") };
            accept.Clicked += async (sender, e) => await AnswerAsync(true);
            var cancel = new Button { Text = cancelButton, Style = Resource("ButtonSecondary"), IsVisible = showCancel };
            cancel.Clicked += async (sender, e) => await AnswerAsync(false);

            var titleLabel = new Label { Text = title, Style = Resource("Heading3"), IsVisible = !string.IsNullOrEmpty(title) };
            titleLabel.SetAppThemeColor(Label.TextColorProperty, ThemeColor(type, "Light"), ThemeColor(type, "Dark"));
            var frame = Card(titleLabel, new Label { Text = message, Style = Resource("Paragraph") }, accept, cancel);
            frame.SetAppThemeColor(Frame.BackgroundColorProperty, ThemeColor(null, "Light"), ThemeColor(null, "Dark"));
            Content = frame;
        }

        /// <summary>
        /// Shows the popup and returns whether it was accepted; onAccept runs after an accept, once the popup
        /// has closed.
        /// </summary>
        public static async Task<bool> Show(string title, string message, PopupType type, Func<Task> onAccept = null, string acceptButton = null, string cancelButton = null, bool showCancel = true)
        {
            var popup = new DefaultPopup(title, message, type, acceptButton ?? ZallaRa.Resources.AppResources.OK, cancelButton ?? ZallaRa.Resources.AppResources.Cancel, showCancel);
            await popup.OpenAsync();
            var accepted = await popup._result.Task;
            if (accepted && onAccept != null)
                await onAccept();
            return accepted;
        }

        protected override bool OnBackButtonPressed()
        {
            _ = AnswerAsync(false);
            return true;
        }

        private async Task AnswerAsync(bool accepted)
        {
            if (!IsOpen)
                return;
            await CloseAsync();
            _result.TrySetResult(accepted);
        }

        /// <summary>
        /// The title's colour for a type of popup, or the popup's background colour (no type).
        /// </summary>
        private static Color ThemeColor(PopupType? type, string theme)
        {
            var key = type == null ? "BackgroundAlternate" : type == PopupType.Error ? "Error" : type == PopupType.Warning ? "Warn" : type == PopupType.Success ? "Success" : "Text";
            return Application.Current.Resources.TryGetValue($"{key}-{theme}", out var value) ? (Color)value : Color.Default;
        }
    }
}
