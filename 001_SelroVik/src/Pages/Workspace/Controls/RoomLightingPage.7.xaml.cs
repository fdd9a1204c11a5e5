/*
 * Builds a shared template that shows each scene item as a horizontal row with its bound icon
 * image before its bound name label.
 */
using System.Reactive.Linq;
using Splat;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfNavigationDrawer.XForms;
using Xamarin.CommunityToolkit.Behaviors;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using ZallaRa.Models;

namespace SelroVik.Pages.Workspace.Controls
{
    public partial class RoomLightingPage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs each time the template is inflated, so each item gets its own
        /// Image and Label.
        /// </summary>
        internal static readonly DataTemplate SceneItemTemplate = new DataTemplate(() =>
        {
            var icon = new Image();
            // These bindings name only a path, so they resolve against whatever BindingContext
            // each row receives.
            icon.SetBinding(Image.SourceProperty, nameof(SpaceSceneModel.Icon));

            var name = new Label();
            name.SetBinding(Label.TextProperty, nameof(SpaceSceneModel.Name));

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { icon, name }
            };
        });
    }
}
