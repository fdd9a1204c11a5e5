/*
 * Builds a navigation-bar button from a 24x24 icon and a badge label placed in one Grid, both
 * bound back to this view's own bindable properties, so setting Icon, IconColor or BadgeText
 * restyles the button with no further code. A private converter shows the badge only while
 * BadgeText holds a non-empty string. One tap recognizer drives all behaviour: it raises Tapped
 * first, then either runs TapCommand or, when no command is set, pops the Shell navigation stack
 * according to IsBackButton or IsCloseButton.
 */
using System;
using System.Windows.Input;
using SelroVik.Effects;
using Xamarin.Forms;

namespace SelroVik.Views.NavigationBar
{
    /// <summary>
    /// A left or right button of CustomNavigationBar: an icon, with a badge while BadgeText is set. A tap raises
    /// Tapped and runs TapCommand; without a command a back button closes the top page and a close button goes
    /// back to the root page.
    /// </summary>
    public class CustomNavBarButton : ContentView
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(CustomNavBarButton), null);

        /// <summary>
        /// Read only when TapCommand is null; if both IsBackButton and IsCloseButton are true, the
        /// back action wins because it is tested first.
        /// </summary>
        public static readonly BindableProperty IsBackButtonProperty =
            BindableProperty.Create(nameof(IsBackButton), typeof(bool), typeof(CustomNavBarButton), false);

        public static readonly BindableProperty IsCloseButtonProperty =
            BindableProperty.Create(nameof(IsCloseButton), typeof(bool), typeof(CustomNavBarButton), false);

        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(CustomNavBarButton), true);

        /// <summary>
        /// Color.Default by default; the value reaches the image through TintImageEffect's attached
        /// TintColor property, not a property of Image.
        /// </summary>
        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(CustomNavBarButton), Color.Default);

        /// <summary>
        /// Null by default, which the badge's converter turns into a hidden badge.
        /// </summary>
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(CustomNavBarButton), null);

        /// <summary>
        /// Once set, the command replaces the built-in navigation entirely: if CanExecute returns
        /// false the tap does nothing beyond raising Tapped.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(CustomNavBarButton), null);

        /// <summary>
        /// Raised on every tap, before the command or navigation runs, whichever of them applies.
        /// </summary>
        public event EventHandler Tapped;

        public CustomNavBarButton()
        {
            // A fixed 24x24 box with AspectFit, so an icon of any aspect ratio is scaled to fit
            // without cropping.
            var icon = new Image { HeightRequest = 24, WidthRequest = 24, Aspect = Aspect.AspectFit };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            icon.SetBinding(TintImageEffect.TintColorProperty, new Binding(nameof(IconColor), source: this));

            // End and Start alignment put the badge in the top-right corner of the shared Grid
            // cell, over the icon.
            var badge = new Label
            {
                FontSize = 10,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#F44336"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            badge.SetBinding(Label.TextProperty, new Binding(nameof(BadgeText), source: this));
            // The same property is bound twice: Text shows it and IsVisible converts it, so "3"
            // shows a badge reading 3 while null or "" hides it.
            badge.SetBinding(IsVisibleProperty, new Binding(nameof(BadgeText), source: this, converter: new HasTextConverter()));

            var tap = new TapGestureRecognizer();
            // The handler is async so the Shell navigation can be awaited inside the gesture
            // event; nothing awaits the handler itself.
            tap.Tapped += async (sender, e) =>
            {
                Tapped?.Invoke(this, EventArgs.Empty);
                if (TapCommand != null)
                {
                    // CanExecute and Execute both receive null, since the button offers no command
                    // parameter.
                    if (TapCommand.CanExecute(null))
                        TapCommand.Execute(null);
                }
                else if (IsBackButton)
                    await Shell.Current.Navigation.PopAsync();
                else if (IsCloseButton)
                    await Shell.Current.Navigation.PopToRootAsync();
            };
            // The recognizer sits on the ContentView itself, so a tap on either the icon or the
            // badge counts.
            GestureRecognizers.Add(tap);

            // Both children share the single cell, and the badge, added second, is drawn above the
            // icon.
            Content = new Grid { Children = { icon, badge } };
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// The colour the icon is painted in; Default leaves the image's own colours.
        /// </summary>
        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public bool IsBackButton
        {
            get => (bool)GetValue(IsBackButtonProperty);
            set => SetValue(IsBackButtonProperty, value);
        }

        public bool IsCloseButton
        {
            get => (bool)GetValue(IsCloseButtonProperty);
            set => SetValue(IsCloseButtonProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        /// <summary>
        /// One-way only: ConvertBack throws, which is fine because the IsVisible binding uses the
        /// default one-way mode.
        /// </summary>
        private class HasTextConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
                !string.IsNullOrEmpty(value as string);

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
                throw new NotSupportedException();
        }
    }
}
