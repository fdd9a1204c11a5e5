/*
 * Builds the visitor list's item and swipe views in code. The constructor loads the XAML, then
 * sets the item template and both swipe templates on listview. The deny swipe view is a rounded,
 * error-coloured border with an icon and a localized label. Tapping it runs DenyCommand on the
 * nearest VisitorsViewModel binding context, with the swiped item as the parameter. Colours and
 * styles come from GetResource.
 */
using SelroVik.Effects;
using SelroVik.ViewModels.Visitors;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Visitors
{
    public partial class MyVisitorsView : ContentView
    {
        public MyVisitorsView ()
        {
            // This must run first, since listview is created by the XAML and is not set before
            // this call.
            InitializeComponent ();
            // Each visitor shows as its card, with the visit's status.
            listview.ItemTemplate = new DataTemplate ( CreateVisitorCell );
            // The XAML's swipe templates are empty shells: approve shows on a swipe to the right, deny to the left.
            listview.LeftSwipeTemplate = new DataTemplate ( () => new ApproveTemplate ().LoadDataTemplate () );
            listview.RightSwipeTemplate = new DataTemplate ( CreateDenySwipeView );
        }

        private View CreateDenySwipeView ()
        {
            var border = new SfBorder ();
            // SetAppThemeColor swaps between the light and dark colours when the app theme
            // changes. Each key must resolve to a Color, because unboxing the null that
            // GetResource returns for a missing key throws.
            border.SetAppThemeColor ( SfBorder.BackgroundColorProperty, (Color)GetResource ( "Error-Light" ), (Color)GetResource ( "Error-Dark" ) );
            border.BorderWidth = 0d;
            border.CornerRadius = new Thickness ( 8d );
            border.Margin = new Thickness ( 0d, 6d );

            var tap = new TapGestureRecognizer ();
            // DenyCommand is on the page's VisitorsViewModel, not on the item, so the binding
            // walks up the ancestors to the first binding context of that type.
            tap.SetBinding ( TapGestureRecognizer.CommandProperty, new Binding ( "DenyCommand", source: new RelativeBindingSource ( RelativeBindingSourceMode.FindAncestorBindingContext, typeof ( VisitorsViewModel ) ) ) );
            // Binding "." passes the swiped item itself as the command parameter.
            tap.SetBinding ( TapGestureRecognizer.CommandParameterProperty, new Binding ( "." ) );
            border.GestureRecognizers.Add ( tap );

            var stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            var image = new Image
            {
                HeightRequest = 22d,
                WidthRequest = 22d,
                Source = "error"
            };
            image.SetValue ( TintImageEffect.TintColorProperty, (Color)GetResource ( "Text-Dark" ) );
            stack.Children.Add ( image );

            var label = new Label ();
            // The indexer path looks up the "Swipe_Deny" string through the shared
            // LocalizationResourceManager.
            label.SetBinding ( Label.TextProperty, new Binding ( "[Swipe_Deny]", BindingMode.OneWay, source: LocalizationResourceManager.Current ) );
            label.LineBreakMode = LineBreakMode.NoWrap;
            label.Style = (Style)GetResource ( "PreTitle" );
            label.TextColor = (Color)GetResource ( "Text-Dark" );
            stack.Children.Add ( label );

            border.Content = stack;
            return border;
        }

        /// <summary>
        /// Looks in this view's own Resources first, then in the application's. It returns null
        /// when neither has the key.
        /// </summary>
        private object GetResource ( string key )
        {
            if ( Resources.TryGetValue ( key, out var value ) )
                return value;

            if ( Application.Current != null && Application.Current.Resources.TryGetValue ( key, out value ) )
                return value;

            return null;
        }
    }
}
