/*
 * Ties this XAML-compiled page to a RoomEquipmentViewModel so that, while the page is active, back
 * requests run the view model's DismissCommand.
 */
using Splat;
using System.Reactive.Disposables;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ReactiveUI;
using ReactiveUI.XamForms;

using SelroVik.Resources;
using SelroVik.ViewModels.Controls;
using SelroVik.Pages.Workspace.Controls;
using System.Reactive;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomEquipmentPage : ReactiveContentPage<RoomEquipmentViewModel>
    {
        public RoomEquipmentPage()
        {
            InitializeComponent();

            // Disposing with the activation scope ends the subscription on deactivation, so
            // repeated activations never stack handlers.
            this.WhenActivated(disposables =>
            {
                // ViewModel is read when activation runs, so it must be assigned before the page
                // appears.
                this.BackRequested()
                    .InvokeCommand(ViewModel.DismissCommand)
                    .DisposeWith(disposables);
            });
        }
    }
}
