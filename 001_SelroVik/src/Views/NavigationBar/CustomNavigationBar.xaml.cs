/*
 * A reusable navigation bar with bindable settings for transparency, a top shadow, a title view
 * and left and right buttons, which the XAML template reads through a binding context set to the
 * control itself. Child content declared in XAML is assigned to TitleView. Changing IsTransparent
 * fades a background element in or out. The back and close handlers navigate the current Shell
 * stack.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Views.NavigationBar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty(nameof(TitleView))]
    public partial class CustomNavigationBar : ContentView
    {
        /// <summary>
        /// Defaults to true, so a new bar starts transparent; each change runs
        /// OnTransparencyChanged to fade the background.
        /// </summary>
        public static readonly BindableProperty IsTransparentProperty =
            BindableProperty.Create("IsTransparent", typeof(bool), typeof(CustomNavigationBar), true, propertyChanged: OnTransparencyChanged);

        public static readonly BindableProperty HasTopShadowProperty =
            BindableProperty.Create("HasTopShadow", typeof(bool), typeof(CustomNavigationBar), false);

        public static readonly BindableProperty TitleViewProperty =
            BindableProperty.Create("TitleView", typeof(View), typeof(CustomNavigationBar), null, propertyChanged: TitleView_PropertyChanged);

        /// <summary>
        /// When no button is set, the left slot holds a back button with the back icon.
        /// </summary>
        public static readonly BindableProperty LeftButtonProperty =
            BindableProperty.Create("LeftButton", typeof(CustomNavBarButton), typeof(CustomNavigationBar), new CustomNavBarButton { IsBackButton = true, Icon = "back" });

        public static readonly BindableProperty RightButtonProperty =
            BindableProperty.Create("RightButton", typeof(CustomNavBarButton), typeof(CustomNavigationBar), null);

        public bool IsTransparent
        {
            get { return (bool)GetValue(IsTransparentProperty); }
            set { SetValue(IsTransparentProperty, value); }
        }

        public bool HasTopShadow
        {
            get { return (bool)GetValue(HasTopShadowProperty); }
            set { SetValue(HasTopShadowProperty, value); }
        }

        public View TitleView
        {
            get { return (View)GetValue(TitleViewProperty); }
            set { SetValue(TitleViewProperty, value); }
        }

        public CustomNavBarButton LeftButton
        {
            get { return (CustomNavBarButton)GetValue(LeftButtonProperty); }
            set { SetValue(LeftButtonProperty, value); }
        }

        public CustomNavBarButton RightButton
        {
            get { return (CustomNavBarButton)GetValue(RightButtonProperty); }
            set { SetValue(RightButtonProperty, value); }
        }

        public CustomNavigationBar()
        {
            InitializeComponent();
            // The inner content binds against this control, so the template reads IsTransparent,
            // TitleView and the button properties directly instead of the page's binding context.
            Content.BindingContext = this;
        }

        async void Back_Clicked(object sender, EventArgs e)
        {
            // Pops one page from the current Shell navigation stack.
            await Shell.Current.Navigation.PopAsync();
        }

        async void Close_Clicked(object sender, EventArgs e)
        {
            // Goes back to the root page of the Shell stack rather than one level.
            await Shell.Current.Navigation.PopToRootAsync();
        }

        static void TitleView_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        static void OnTransparencyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Values that are not bool are ignored.
            if (newValue == oldValue || !(newValue is bool isTransparent))
            {
                return;
            }

            var self = bindable as CustomNavigationBar;

            // Transparent fades the background to opacity 0 and opaque fades it to 1, each over
            // 100 ms; for example, setting IsTransparent to false brings the background fully in.
            if (isTransparent)
            {
                self.background.FadeTo(0, 100);
            }
            else
            {
                self.background.FadeTo(1, 100);
            }
        }
    }
}
