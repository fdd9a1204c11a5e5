/*
 * Builds, in code, the row shown for each task in the equipment detail page's task list.
 * LoadDataTemplate creates a ViewCell holding a two-row, three-column grid. A rounded status tile
 * with an icon sits on the left and spans both rows. The task type name and status text fill the
 * middle column, and a due-date group sits at top right. Every bound value is read by property
 * name from the cell's binding context, so each row shows the item it is bound to. Theme colors
 * and text styles are looked up in the application's resources each time a cell is built.
 */
namespace SelroVik.Pages.Equipment {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class EquipmentDetailPage : ReactiveUI.XamForms.ReactiveContentPage<SelroVik.ViewModels.Equipment.EquipmentDetailViewModel> {
        private sealed partial class TaskItemTemplate {
            /// <summary>
            /// Each call builds a new, independent cell tree, so a list can call it once per row it
            /// creates. Nothing is cached between calls.
            /// </summary>
            internal object LoadDataTemplate() {
                Xamarin.Forms.Grid parsedCell;
                Xamarin.Forms.ViewCell viewCell;
                viewCell = new Xamarin.Forms.ViewCell();
                parsedCell = new Xamarin.Forms.Grid();
                // Row 0 is sized to its content and row 1 takes the remaining height. The columns
                // give the status tile a fixed 80 units, let the text column stretch, and size the
                // right column to the due-date group.
                parsedCell.SetValue(Xamarin.Forms.Grid.RowDefinitionsProperty, new Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto, *"));
                parsedCell.SetValue(Xamarin.Forms.Grid.ColumnDefinitionsProperty, new Xamarin.Forms.ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("80, *, auto"));
                Xamarin.Forms.Frame statusFrame;
                statusFrame = new Xamarin.Forms.Frame();
                // The 54x54 tile with zero padding leaves room to center the 28x28 icon inside it
                // with a margin on every side.
                statusFrame.SetValue(Xamarin.Forms.Frame.CornerRadiusProperty, 10F);
                statusFrame.SetValue(Xamarin.Forms.VisualElement.HeightRequestProperty, 54D);
                statusFrame.SetValue(Xamarin.Forms.VisualElement.WidthRequestProperty, 54D);
                statusFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Xamarin.Forms.Thickness(0D));
                statusFrame.SetValue(Xamarin.Forms.Frame.HasShadowProperty, false);
                statusFrame.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, Xamarin.Forms.LayoutOptions.Center);
                statusFrame.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, Xamarin.Forms.LayoutOptions.Center);
                // Spanning both rows centers the tile vertically against the whole cell height,
                // not only the title row.
                statusFrame.SetValue(Xamarin.Forms.Grid.RowSpanProperty, 2);
                statusFrame.SetValue(Xamarin.Forms.Grid.ColumnProperty, 0);
                // Only the tile's background is bound, so the StatusColor value on the item alone
                // sets the tile's color.
                statusFrame.SetBinding(Xamarin.Forms.VisualElement.BackgroundColorProperty, "StatusColor");
                Xamarin.Forms.Image statusIcon;
                statusIcon = new Xamarin.Forms.Image();
                // The same "fault" image is used for every row; only its tint changes with the app
                // theme.
                statusIcon.SetValue(Xamarin.Forms.Image.SourceProperty, new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("fault"));
                // SetAppThemeColor switches between the light and dark resource colors when the
                // app theme changes. Application.Current must exist, the keys must be present and
                // the values must be Colors, or building the cell throws.
                statusIcon.SetAppThemeColor(SelroVik.Effects.TintImageEffect.TintColorProperty,
                    (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["Secondary-Light"],
                    (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["Secondary-Dark"]);
                statusIcon.SetValue(Xamarin.Forms.Image.AspectProperty, Xamarin.Forms.Aspect.AspectFit);
                statusIcon.SetValue(Xamarin.Forms.VisualElement.HeightRequestProperty, 28D);
                statusIcon.SetValue(Xamarin.Forms.VisualElement.WidthRequestProperty, 28D);
                statusIcon.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, Xamarin.Forms.LayoutOptions.Center);
                statusIcon.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, Xamarin.Forms.LayoutOptions.Center);
                // The icon is placed inside the tile before the tile is added to the grid.
                statusFrame.SetValue(Xamarin.Forms.ContentView.ContentProperty, statusIcon);
                parsedCell.Children.Add(statusFrame);
                Xamarin.Forms.Label typeLabel;
                typeLabel = new Xamarin.Forms.Label();
                ((Xamarin.Forms.NavigableElement)typeLabel).Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["ParagraphBold"];
                typeLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Task_Type_Name");
                typeLabel.SetValue(Xamarin.Forms.Grid.RowProperty, 0);
                typeLabel.SetValue(Xamarin.Forms.Grid.ColumnProperty, 1);
                parsedCell.Children.Add(typeLabel);
                Xamarin.Forms.Label statusLabel;
                statusLabel = new Xamarin.Forms.Label();
                ((Xamarin.Forms.NavigableElement)statusLabel).Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["ParagraphSmall"];
                statusLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Task_Status");
                statusLabel.SetValue(Xamarin.Forms.Grid.RowProperty, 1);
                statusLabel.SetValue(Xamarin.Forms.Grid.ColumnProperty, 1);
                // Spanning two columns lets the status text run under the due-date group, because
                // row 1 has nothing in column 2.
                statusLabel.SetValue(Xamarin.Forms.Grid.ColumnSpanProperty, 2);
                parsedCell.Children.Add(statusLabel);
                Xamarin.Forms.StackLayout dueStack;
                dueStack = new Xamarin.Forms.StackLayout();
                // The horizontal stack puts the "queue" icon directly to the left of the due text.
                dueStack.SetValue(Xamarin.Forms.StackLayout.OrientationProperty, Xamarin.Forms.StackOrientation.Horizontal);
                dueStack.SetValue(Xamarin.Forms.Grid.RowProperty, 0);
                dueStack.SetValue(Xamarin.Forms.Grid.ColumnProperty, 2);
                Xamarin.Forms.Image queueIcon;
                queueIcon = new Xamarin.Forms.Image();
                queueIcon.SetValue(Xamarin.Forms.Image.SourceProperty, new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("queue"));
                queueIcon.SetAppThemeColor(SelroVik.Effects.TintImageEffect.TintColorProperty,
                    (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["Text-Light"],
                    (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["Text-Dark"]);
                dueStack.Children.Add(queueIcon);
                Xamarin.Forms.Label dueLabel;
                dueLabel = new Xamarin.Forms.Label();
                ((Xamarin.Forms.NavigableElement)dueLabel).Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["ParagraphSmall"];
                // The label's text joins two spans: a fixed "ETR: " prefix followed by whatever
                // Task_Due_Date_Text holds. If that value is empty, only the prefix is shown.
                var dueText = new Xamarin.Forms.FormattedString();
                Xamarin.Forms.Span prefixSpan;
                prefixSpan = new Xamarin.Forms.Span();
                prefixSpan.SetValue(Xamarin.Forms.Span.TextProperty, "ETR: ");
                dueText.Spans.Add(prefixSpan);
                Xamarin.Forms.Span dateSpan;
                dateSpan = new Xamarin.Forms.Span();
                dateSpan.SetBinding(Xamarin.Forms.Span.TextProperty, "Task_Due_Date_Text");
                dueText.Spans.Add(dateSpan);
                // FormattedText is set instead of Text, so the label is rendered from the spans.
                dueLabel.SetValue(Xamarin.Forms.Label.FormattedTextProperty, dueText);
                dueStack.Children.Add(dueLabel);
                parsedCell.Children.Add(dueStack);
                // The grid becomes the cell's only view, and the cell is returned as the template
                // content.
                viewCell.View = parsedCell;
                return viewCell;
            }
        }
    }
}
