/*
 * Lays out a row in a two-column grid: a body filled from ContentTemplate and a star button whose
 * image is bound to FavouriteIcon. Each change of ContentTemplate rebuilds the body. A tap on the
 * star raises Favourite_Clicked with this view as sender.
 */
using System;
using Xamarin.Forms;

namespace SelroVik.Pages.Search.Questions.RecentSearch
{
    /// <summary>
    /// A selectable colleague row: the content its ContentTemplate makes, and a star that raises
    /// Favourite_Clicked (the sender's binding context is the row's colleague).
    /// </summary>
    public class RecentSearchSelectionView : ContentView
    {
        /// <summary>
        /// Each new value rebuilds the body at once; setting it to null empties the body.
        /// </summary>
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(RecentSearchSelectionView),
            propertyChanged: (b, o, n) => ((RecentSearchSelectionView)b).Build());

        private readonly ContentView _body = new ContentView();

        public RecentSearchSelectionView()
        {
            var star = new ImageButton { BackgroundColor = Color.Transparent, WidthRequest = 26, HeightRequest = 26, VerticalOptions = LayoutOptions.Center };
            star.SetBinding(ImageButton.SourceProperty, "FavouriteIcon");
            // The sender is this view, not the star; both share the row's binding context.
            star.Clicked += (sender, e) => Favourite_Clicked?.Invoke(this, e);

            // The body takes all the width left over, and the star column is only as wide as its
            // 26-unit button.
            var grid = new Grid { ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } } };
            grid.Children.Add(_body, 0, 0);
            grid.Children.Add(star, 1, 0);
            Content = grid;
        }

        public event EventHandler Favourite_Clicked;

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        private void Build()
        {
            // The cast yields null when CreateContent does not give a View, and the body then
            // shows nothing.
            _body.Content = ContentTemplate?.CreateContent() as View;
        }
    }
}
