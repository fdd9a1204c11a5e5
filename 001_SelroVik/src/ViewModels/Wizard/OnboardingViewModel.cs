/*
 * Holds the introduction's cards, with SelectedIndex marking the current one. The single card
 * built here replaces the whole main page with FirstSetupPage rather than pushing it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using SelroVik.Pages.Wizard;
using ZallaRa.Resources;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Wizard
{
    /// <summary>
    /// The introduction shown before the first account is set up.
    /// </summary>
    public class OnboardingViewModel : ReactiveViewModel
    {
        public ObservableCollection<OnboardingItem> Items { get; }

        [Reactive] public int SelectedIndex { get; set; }

        public OnboardingViewModel()
        {
            Items = new ObservableCollection<OnboardingItem>
            {
                new OnboardingItem
                {
                    Title = AppResources.Login_Welcome,
                    Message = AppResources.Login_LoginToContinue,
                    CTAPrimaryText = AppResources.Continue,
                    CTAPrimaryCommand = ReactiveCommand.Create(() => { Application.Current.MainPage = new FirstSetupPage(); })
                }
            };
        }
    }

    /// <summary>
    /// One card of the introduction, with its main action and an optional second one.
    /// </summary>
    public class OnboardingItem
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string CTAPrimaryText { get; set; }
        public ICommand CTAPrimaryCommand { get; set; }
        public string CTASecondaryText { get; set; }
        public ICommand CTASecondaryCommand { get; set; }
        /// <summary>
        /// The second action shows only when it has a command; its text alone does not make it
        /// visible, and the card built here sets neither.
        /// </summary>
        public bool IsCTASecondaryVisible => CTASecondaryCommand != null;
    }
}
