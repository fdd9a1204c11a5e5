/*
 * Declares the tab view for open tasks as a partial class tied to its compiled XAML markup; the
 * constructor only builds that markup's layout.
 */
using SelroVik.Interface;
using System.Reactive;
using ReactiveUI.XamForms;
using SelroVik.PageModels.Tasks;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq.Expressions;
using Splat;
using SelroVik.ViewModels.Tasks;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using System.Diagnostics.CodeAnalysis;
using SelroVik.Helpers;

namespace SelroVik.Pages.Tasks
{
    [SuppressMessage("", "IDE0052")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenTasksView : ITab
    {
        public OpenTasksView()
        {
            // Creates the controls declared in the paired XAML; named elements stay null until
            // this call runs.
            InitializeComponent();
        }

    }
}
