/*
 * Builds the row template for a list of catering items, where each row shows an item's picture,
 * title and price and lets the user edit a short message and an order count. Every control binds
 * by property name to the item the list assigns as the cell's binding context, so the message and
 * count edits are written back to that item.
 */
using System.Reactive.Linq;
using SelroVik.Content;
using SelroVik.Pages.Modal;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Auth;
using SelroVik.ViewModels.Controls;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomCateringPage : ReactiveContentPage<RoomCateringViewModel>
    {
        private static DataTemplate CreateCateringItemTemplate()
        {
            // The factory lambda runs once per cell the list creates, so every row gets its own
            // controls rather than sharing one set.
            return new DataTemplate(() =>
            {
                var image = new Image
                {
                    WidthRequest = 60,
                    HeightRequest = 60,
                    Aspect = Aspect.AspectFill
                };
                image.SetBinding(Image.SourceProperty, nameof(RoomCateringItemViewModel.Image));

                var title = new Label
                {
                    FontAttributes = FontAttributes.Bold
                };
                title.SetBinding(Label.TextProperty, nameof(RoomCateringItemViewModel.Space_Catering_Title));

                var shortMessage = new Entry();
                // Two-way binding pushes typed text back into the item, not just display it.
                shortMessage.SetBinding(Entry.TextProperty, nameof(RoomCateringItemViewModel.Space_Catering_Short_Message), BindingMode.TwoWay);

                // Order counts step by one between zero and a thousand.
                var orderNum = new Stepper
                {
                    Minimum = 0,
                    Maximum = 1000,
                    Increment = 1
                };
                // Two-way so each stepper tap updates the item's OrderNum.
                orderNum.SetBinding(Stepper.ValueProperty, nameof(RoomCateringItemViewModel.OrderNum), BindingMode.TwoWay);

                var price = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End
                };
                price.SetBinding(Label.TextProperty, nameof(RoomCateringItemViewModel.Price));

                var grid = new Grid
                {
                    Padding = new Thickness(10),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                // Children.Add takes column then row: the image fills column 0 across all three
                // rows, title and price share row 0, and the message and stepper each span columns
                // 1 and 2 beneath them.
                grid.Children.Add(image, 0, 0);
                Grid.SetRowSpan(image, 3);
                grid.Children.Add(title, 1, 0);
                grid.Children.Add(price, 2, 0);
                grid.Children.Add(shortMessage, 1, 1);
                Grid.SetColumnSpan(shortMessage, 2);
                grid.Children.Add(orderNum, 1, 2);
                Grid.SetColumnSpan(orderNum, 2);

                // The list needs cells, so the grid is wrapped in a ViewCell.
                return new ViewCell { View = grid };
            });
        }
    }
}
