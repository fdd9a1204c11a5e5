/*
 * Shows one catering item's image, title and HTML message by binding them one way from the view
 * model passed to the constructor, with the bindings kept only while the page is active.
 */
using System.Reactive.Disposables;
using SelroVik.ViewModels.Controls;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomCateringDetailPage : ReactiveContentPage<RoomCateringItemViewModel>
    {
        public RoomCateringDetailPage(RoomCateringItemViewModel viewmodel)
        {
            InitializeComponent();            

            ViewModel = viewmodel;

            // Each activation creates the bindings, and deactivation disposes them through the
            // disposables group.
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(this.ViewModel, vm => vm.Image, v => v.Image.Source).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.Space_Catering_Title, v => v.TitleLabel.Text).DisposeWith(disposables);
                // The message goes to the viewer as HTML markup, not as label text.
                this.OneWayBind(this.ViewModel, vm => vm.Space_Catering_Message, v => v.HtmlViewer.Html).DisposeWith(disposables);

            });
        }
    }
}
