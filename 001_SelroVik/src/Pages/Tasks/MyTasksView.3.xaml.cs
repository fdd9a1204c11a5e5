namespace SelroVik.Pages.Tasks
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using SelroVik.Interface;

    /// <summary>My tasks view</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTasksView : ContentView, ITab
    {
        /// <summary>Initializes a new instance of the <see cref="MyTasksView" /> class.</summary>
        public MyTasksView()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // BindingContext is never set here, so the host must supply the MyTasksViewModel these
            // compiled bindings expect.
            InitializeComponent();
        }
    }
}
