/*
 * Provides the open-tasks tab content, titled from localized strings, whose EntryAddSpace control
 * can be shown or hidden according to a LocationServiceAvailable property on the binding context.
 */
using SelroVik.Data;
using SelroVik.Data.Enums;
using SelroVik.Interface;
using SelroVik.ViewModels.Tasks;
using ZallaRa;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenTasksView : ContentView, ITab
    {
        #region Constructors

        public OpenTasksView()
        {
            // This must run before any named XAML control such as EntryAddSpace is touched, or
            // that control is still null.
            this.InitializeComponent();
            this.Title = Languages.Tasks;
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        ///     Sets the bindings for the page
        /// </summary>
        protected virtual void SetBindings()
        {
            // The path is resolved against the BindingContext at runtime, and OneWay only carries
            // source changes into the view.
            Binding binding = new Binding("LocationServiceAvailable") { Mode = BindingMode.OneWay };
            EntryAddSpace.SetBinding(Frame.IsVisibleProperty, binding);
        }

        /// <summary>
        ///     The initialize method for the view
        /// </summary>
        public void Initialize()
        {
        }

        #endregion
    }
}
