/*
 * Builds the visual for one space card in code and registers that builder as this data template's
 * content factory. Each realized item gets a fresh view tree. Every visible value and the tap
 * action come from bindings against the item's binding context, using property names from
 * MySpaceCard and dotted paths into its MySpace value.
 */
namespace SelroVik.Templates.Cards;

using SelroVik.Cards;
using Xamarin.Forms;
using System.Linq.Expressions;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using View = Xamarin.Forms.View;

public partial class MySpaceCardTemplate      
{
    /// <summary>
    /// Assigning LoadTemplate through the IDataTemplate interface makes each template instantiation
    /// call CreateCard, so items never share controls.
    /// </summary>
    public MySpaceCardTemplate()
        => ((Xamarin.Forms.Internals.IDataTemplate)this).LoadTemplate = CreateCard;

    private View CreateCard()
    {
        var busyIndicator = new ActivityIndicator();
        // IsRefreshing drives both IsRunning and IsVisible, so the spinner takes no layout space
        // when idle.
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(MySpaceCard.IsRefreshing));
        busyIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(MySpaceCard.IsRefreshing));

        var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 120 };
        // Dotted string paths are not checked by the compiler, so renaming MySpace, Image, Name or
        // Floor only shows up as a runtime binding failure.
        image.SetBinding(Image.SourceProperty, "MySpace.Image");

        var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
        nameLabel.SetBinding(Label.TextProperty, "MySpace.Name");

        var checkedUntilLabel = new Label();
        checkedUntilLabel.SetBinding(Label.TextProperty, nameof(MySpaceCard.CheckedUntilText));

        var durationLabel = new Label();
        durationLabel.SetBinding(Label.TextProperty, nameof(MySpaceCard.DurationText));

        var floorLabel = new Label();
        // The "{0}" format turns whatever type Floor has into its string form for the label.
        floorLabel.SetBinding(Label.TextProperty, "MySpace.Floor", stringFormat: "{0}");

        var temperatureLabel = new Label();
        // Each metric label hides on its own flag, but the horizontal row holding all three stays
        // in the layout even when every label is hidden.
        temperatureLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(MySpaceCard.IsTemperatureVisible));
        temperatureLabel.SetBinding(Label.TextProperty, nameof(MySpaceCard.TemperatureText));

        var airQualityLabel = new Label();
        airQualityLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(MySpaceCard.IsAirQualityVisible));
        airQualityLabel.SetBinding(Label.TextProperty, nameof(MySpaceCard.AirQualityText));

        var noiseLabel = new Label();
        noiseLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(MySpaceCard.IsNoiseVisible));
        noiseLabel.SetBinding(Label.TextProperty, nameof(MySpaceCard.NoiseText));

        // Zero frame padding lets the image reach the card edges; the 12-unit padding lives on the
        // inner text stack instead.
        var card = new Frame
        {
            CornerRadius = 8,
            Padding = 0,
            HasShadow = true,
            Content = new StackLayout
            {
                Children =
                {
                    busyIndicator,
                    image,
                    new StackLayout
                    {
                        Padding = 12,
                        Children =
                        {
                            nameLabel,
                            checkedUntilLabel,
                            durationLabel,
                            floorLabel,
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children = { temperatureLabel, airQualityLabel, noiseLabel }
                            }
                        }
                    }
                }
            }
        };
        card.SetBinding(VisualElement.IsVisibleProperty, nameof(MySpaceCard.IsCardVisible));

        var tap = new TapGestureRecognizer();
        // No CommandParameter is set, so tapping anywhere on the frame executes ViewSpaceCommand
        // with a null parameter.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MySpaceCard.ViewSpaceCommand));
        card.GestureRecognizers.Add(tap);

        return card;
    }
}
