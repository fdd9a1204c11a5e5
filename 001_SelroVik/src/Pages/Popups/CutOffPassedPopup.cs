using Xamarin.Forms;

namespace SelroVik.Pages.Popups
{
    /// <summary>
    /// Tells the user that catering can no longer be ordered for the booking: its cut-off time has passed.
    /// </summary>
    public class CutOffPassedPopup : PopupPage
    {
        public CutOffPassedPopup()
        {
            var ok = new Button { Text = ZallaRa.Resources.AppResources.OK, Style = Resource("ButtonPrimary") };
            ok.Clicked += async (sender, e) => await CloseAsync();
            Content = Card(new Label { Text = App.ErrorResources["Catering_CutOffPassed"], Style = Resource("Paragraph") }, ok);
        }
    }
}
