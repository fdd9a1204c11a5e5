using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZallaRa;

namespace SelroVik.Pages.Preferences
{
    /// <summary>
    /// The "preferences" route (the drawer's Preferences): lists the preference pages, and the DEBUG pages in
    /// a Debug build or in debug mode (SharedGlobal.SetDebugMode).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferencesPage : ContentPage
    {
        public PreferencesPage()
        {
            InitializeComponent();
            OpenCommand = new Command<Type>(async type => await Navigation.PushAsync((Page)Activator.CreateInstance(type)));
            BindingContext = this;
        }

        public Command<Type> OpenCommand { get; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A Debug build always lists the DEBUG pages.
#if DEBUG
            DebugCell.IsVisible = true;
#else
            DebugCell.IsVisible = SharedGlobal.GetIsDebugMode();
#endif
        }
    }
}
