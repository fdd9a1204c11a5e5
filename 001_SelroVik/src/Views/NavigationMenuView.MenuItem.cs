/*
 * Builds the row template for a navigation menu list, where each row is a cell holding a
 * two-column grid with a fixed icon and a label bound to the item's Name. FindResource supplies
 * the icon tint and label style, searching the view's resources before the application's.
 */
namespace SelroVik.Views
{
  using System.Reactive.Disposables;
  using ReactiveUI;
  using ReactiveUI.XamForms;
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;

  using SelroVik.Effects;
  using SelroVik.ViewModels;

  public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
  {
    private DataTemplate CreateMenuItemTemplate()
    {
      // The factory runs once per created cell, so each row gets its own grid, image and label.
      return new DataTemplate(() =>
      {
        var grid = new Grid
        {
          ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto, *"),
          Margin = new Thickness(35, 5)
        };

        var image = new Image
        {
          Source = "building",
          HeightRequest = 26,
          WidthRequest = 26,
          Aspect = Aspect.AspectFit,
          HorizontalOptions = LayoutOptions.Center,
          VerticalOptions = LayoutOptions.Center
        };
        // The tint follows the app theme.
        image.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Text-Light"), FindResource("Text-Dark"));
        grid.Children.Add(image);

        var label = new Label
        {
          Style = (Style)FindResource("Paragraph"),
          VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(label, 1);
        // The path resolves against each row's BindingContext, so items need a Name property.
        label.SetBinding(Label.TextProperty, "Name");
        grid.Children.Add(label);

        return new ViewCell { View = grid };
      });
    }

    /// <summary>
    /// View resources win over application ones; the result is null when neither dictionary has the
    /// key or Application.Current is null.
    /// </summary>
    private object FindResource(string key)
    {
      if (Resources != null && Resources.TryGetValue(key, out var value))
      {
        return value;
      }

      if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
      {
        return appValue;
      }

      return null;
    }
  }
}
