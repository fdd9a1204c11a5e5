/*
 * Builds the open-tasks tab as a content view whose XAML layout is loaded by the constructor, and
 * supplies a code-built row template for task items. The template factory creates a fresh bordered
 * card for each row: a fixed-width tick column on the left, and on the right a stacked column with
 * the space name beside a status pill, the task type beside a priority marker, and a floor and
 * zone location line. Every text, colour and visibility that varies per task comes from bindings
 * to TaskViewModel property names, so a card shows whichever item becomes its binding context.
 * Theme colours are read from application resources as light and dark pairs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Interface;
using ReactiveUI;
using SelroVik.ViewModels.Tasks;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Buttons.SegmentedControl;
using Syncfusion.XForms.Border;
using SelroVik.Extensions;
using SelroVik.Helpers;
using SelroVik.Services;
using SelroVik.Model.Tasks;
using SelroVik.Helpers.Task;

namespace SelroVik.Pages.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenTasksView : ContentView, ITab
    {
        public OpenTasksView ()
        {
            // Loads the compiled XAML; elements named in the XAML are only usable after this call
            // returns.
            InitializeComponent();
        }

        /// <summary>
        /// Returns a template rather than a built cell so the list can run the factory once per
        /// realised row; no view is shared between rows because every control is created inside the
        /// lambda.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            // The lambda runs each time a cell is created, so every resource lookup below repeats
            // per cell; a missing key throws at the dictionary indexer, and an entry of another
            // type fails the cast.
            var LocationTemplate = new DataTemplate(() =>
            {
                SfBorder border = new SfBorder
                {
                    BorderWidth = 2D
                };
                // SetAppThemeColor stores both light and dark values, so the card recolours when
                // the system theme changes without the cell being rebuilt.
                border.SetAppThemeColor(Syncfusion.XForms.Border.SfBorder.BackgroundColorProperty, (Color)Application.Current.Resources["BackgroundAlternate-Light"], (Color)Application.Current.Resources["BackgroundAlternate-Dark"]);
                border.SetAppThemeColor(Syncfusion.XForms.Border.SfBorder.BorderColorProperty, (Color)Application.Current.Resources["Primary-Light"], (Color)Application.Current.Resources["Primary-Dark"]);
                border.CornerRadius = new Thickness(8);
                border.Padding = new Thickness(12);
                border.Margin = new Thickness(0, 6);
                // Column 0 is a fixed 70 units for the tick image; the star column 1 takes all
                // remaining width for the text stack.
                Grid grdBorder = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = 70 }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
                };
                // The tick image has no binding, so it appears on every card regardless of the
                // task's state.
                Image imgCheckMark = new Image() { Source = ImageSource.FromFile("selection_tick"), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
                Grid.SetColumn(imgCheckMark, 0);
                grdBorder.Children.Add(imgCheckMark);
                StackLayout stkTopData = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(stkTopData, 1);

                // The star column lets the space name take the leftover width while the auto
                // column sizes the pill to its text and keeps it at the right edge.
                Grid grdSpace = new Grid() { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = GridLength.Auto } } };
                Label lblSpace = new Label { Style = (Style)Application.Current.Resources["PreTitle"] };
                Grid.SetColumn(lblSpace, 0);
                // nameof keeps the binding path in step with a property rename, but the path is
                // still resolved at runtime against whatever object the cell's binding context
                // holds.
                lblSpace.SetBinding(Label.TextProperty, nameof(TaskViewModel.Space_Name));
                lblSpace.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["TextAlternate-Light"], (Color)Application.Current.Resources["TextAlternate-Dark"]);
                grdSpace.Children.Add(lblSpace);

                // Created before its border so it can be set as the border's content; its bindings
                // are attached further down, which works because bindings resolve whenever a
                // context arrives.
                Label lblPriority = new Label { Style = (Style)Application.Current.Resources["PreTitle"] };

                // A radius of 40 rounds the border into a pill, and its background follows
                // StatusColor, so the pill colour changes per task.
                SfBorder sfBorder = new SfBorder() { CornerRadius = new Thickness(40) };
                Grid.SetColumn(sfBorder, 1);
                sfBorder.SetBinding(Syncfusion.XForms.Border.SfBorder.BackgroundColorProperty, nameof(TaskViewModel.StatusColor) );
                sfBorder.Content = lblPriority;
                sfBorder.HorizontalOptions = LayoutOptions.End;
                sfBorder.VerticalOptions = LayoutOptions.Center;
                sfBorder.BorderWidth = 0;
                sfBorder.Margin = new Thickness(14, 0, 0, 0);

                // The pill's text comes from MinutesRemainingText, uppercased and drawn at size
                // 12, with 10 by 5 margins giving the pill its inner spacing.
                lblPriority.SetBinding(Label.TextProperty, nameof(TaskViewModel.MinutesRemainingText) );
                lblPriority.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["Secondary-Light"], (Color)Application.Current.Resources["Secondary-Dark"]);
                lblPriority.FontSize = 12;
                lblPriority.TextTransform = TextTransform.Uppercase;
                lblPriority.Margin = new Thickness(10,5);                
                grdSpace.Children.Add(sfBorder);
                stkTopData.Children.Add(grdSpace);

                Grid grdSubTask = new Grid() { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = GridLength.Auto } } };
                Label lblSubTask = new Label { Style = (Style)Application.Current.Resources["Heading3"], VerticalOptions = LayoutOptions.Center };
                lblSubTask.SetBinding(Label.TextProperty, nameof(TaskViewModel.Task_Type_Name));
                grdSubTask.Children.Add(lblSubTask);
                StackLayout stkSubTask = new StackLayout() { Orientation = StackOrientation.Horizontal };
                Grid.SetColumn(stkSubTask, 1);
                // Binding the whole stack's visibility to IsPriority hides the icon and the
                // caption together, and the auto column collapses when the stack is hidden.
                stkSubTask.SetBinding(IsVisibleProperty, nameof(TaskViewModel.IsPriority));
                Image imgPriority = new Image() { HeightRequest = 18, WidthRequest = 18, Margin = 0 };

                imgPriority.Source = ImageSource.FromFile("invalid");
                stkSubTask.Children.Add(imgPriority);

                Label lblPriorityText = new Label { VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["ParagraphSmall"], Margin = new Thickness(0,4) };
                // The caption is a fixed localised string looked up under "Tasks_Priority" through
                // the toolkit's translate extension, rather than a value taken from the task item.
                lblPriorityText.SetBinding(Label.TextProperty, new Xamarin.CommunityToolkit.Extensions.TranslateExtension { Text = "Tasks_Priority" }.ProvideValue(null));
                lblPriorityText.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["TextAlternate-Light"], (Color)Application.Current.Resources["TextAlternate-Dark"]);
                stkSubTask.Children.Add(lblPriorityText);
                grdSubTask.Children.Add(stkSubTask);
                stkTopData.Children.Add(grdSubTask);

                ///////////////////////////////   LOCATION
                Grid grdLocation = new Grid() 
                                {
                                    ColumnDefinitions = new ColumnDefinitionCollection { 
                                                                                         new ColumnDefinition { Width = GridLength.Auto } 
                                                                                        ,new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } 
                                                                                        ,new ColumnDefinition { Width = GridLength.Auto } 
                                                                                        ,new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } 
                                                                                }
                                    , Margin = new Thickness (0,8,0,0)
                                    };

                // The four columns alternate auto-sized icons with star-sized labels, so the floor
                // and zone texts split the leftover width equally.
                Image imgLocationFloor = new Image() { Source = ImageSource.FromFile("floor") };
                Grid.SetColumn(imgLocationFloor, 0);
                // The floor icon and floor label share the IsFloorVisible binding so they appear
                // and disappear as a pair.
                imgLocationFloor.SetBinding(IsVisibleProperty, nameof(TaskViewModel.IsFloorVisible));
                imgLocationFloor.Margin = new Thickness(0);
                // The tint goes through the TintImageEffect attached property, so the icon colour
                // follows the same light and dark primary colours as the card border.
                imgLocationFloor.SetAppThemeColor(SelroVik.Effects.TintImageEffect.TintColorProperty, (Color)Application.Current.Resources["Primary-Light"], (Color)Application.Current.Resources["Primary-Dark"]);
                grdLocation.Children.Add(imgLocationFloor); 

                Label lblLocationFloor = new Label { Style = (Style)Application.Current.Resources["ParagraphSmall"], VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 4) };
                Grid.SetColumn(lblLocationFloor, 1);
                lblLocationFloor.SetBinding(Label.TextProperty, nameof(TaskViewModel.Floor));
                lblLocationFloor.SetBinding(IsVisibleProperty, nameof(TaskViewModel.IsFloorVisible));
                lblLocationFloor.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["TextAlternate-Light"], (Color)Application.Current.Resources["TextAlternate-Dark"]);
                grdLocation.Children.Add(lblLocationFloor);

                // The 6-unit side margins keep the zone icon from touching the floor text on its
                // left and its own label on its right.
                Image imgLocationZone = new Image() { Source = ImageSource.FromFile("zone"), Margin = new Thickness(6,0,6,0) };
                Grid.SetColumn(imgLocationZone, 2);
                imgLocationZone.SetBinding(IsVisibleProperty, nameof(TaskViewModel.IsZoneVisible));
                imgLocationZone.SetAppThemeColor(SelroVik.Effects.TintImageEffect.TintColorProperty, (Color)Application.Current.Resources["Primary-Light"], (Color)Application.Current.Resources["Primary-Dark"]);
                grdLocation.Children.Add(imgLocationZone);

                Label lblLocationZone = new Label { Style = (Style)Application.Current.Resources["ParagraphSmall"], VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 4) };
                Grid.SetColumn(lblLocationZone, 3);
                lblLocationZone.SetBinding(Label.TextProperty, nameof(TaskViewModel.Zone));
                // Like the floor pair, the zone icon and label are both driven by IsZoneVisible.
                lblLocationZone.SetBinding(IsVisibleProperty, nameof(TaskViewModel.IsZoneVisible));
                lblLocationZone.SetAppThemeColor(Label.TextColorProperty, (Color)Application.Current.Resources["TextAlternate-Light"], (Color)Application.Current.Resources["TextAlternate-Dark"]);
                grdLocation.Children.Add(lblLocationZone);

                stkTopData.Children.Add(grdLocation);
                // The text stack goes into the outer grid only after all its rows are built; its
                // column was already set to 1 when it was created.
                grdBorder.Children.Add(stkTopData);

                border.Content = grdBorder;
                // List row templates must produce cells, so the bordered card is wrapped as the
                // View of a ViewCell.
                ViewCell viewCell = new ViewCell();
                viewCell.View = border;

                return viewCell;
            });
            return LocationTemplate;
        }
    }
}
