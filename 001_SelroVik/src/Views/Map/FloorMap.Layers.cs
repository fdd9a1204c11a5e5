using System;
using System.Linq;
using SelroVik.ViewModels.Spaces;
using Svg;
using Xamarin.Forms;

namespace SelroVik.Views.Map
{
    /// <summary>
    /// How a floor plan's SVG is split up: its top-level groups named "Equipment…" become equipment layers and
    /// "Zones" the environmental layer, whose "zone-{id}" groups get the zone's readings; what is left is the
    /// static plan. Spaces and equipment are coloured on copies of their elements.
    /// </summary>
    public partial class FloorMap
    {
        private const string ZonePrefix = "zone-";

        private void ProcessSvg(SvgElement root)
        {
            foreach (var group in root.Children.OfType<SvgGroup>().Where(g => !string.IsNullOrEmpty(g.ID)).ToList())
            {
                if (group.ID.StartsWith("Equipment", StringComparison.InvariantCultureIgnoreCase))
                    AddLayer(root, group, MapContext.Equipment);
                else if (group.ID.Equals("Zones", StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (var zone in group.Children.Where(z => z.ID != null && z.ID.StartsWith(ZonePrefix, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        if (int.TryParse(zone.ID.Substring(ZonePrefix.Length), out var zoneId))
                            _envDataElements[zoneId] = zone;
                    }
                    AddLayer(root, group, MapContext.Any);
                }
            }
        }

        /// <summary>
        /// Moves the group out of the static plan into a layer of its own, named by the group's id.
        /// </summary>
        private void AddLayer(SvgElement root, SvgGroup group, MapContext context)
        {
            root.Children.Remove(group);
            var layer = new FloorMapLayer(_floorPlanSvg, group.ID, context);
            layer.AddElement(group);
            _layers.Add(layer);
        }

        private static void SetDynamicColor(SpaceViewModel space, SvgElement element, Color color, Color pastelColor)
        {
            SetDynamicColor(element, color, pastelColor);
        }

        /// <summary>
        /// Outlines the element and its shapes in the colour and fills them with the pastel one; text keeps its own.
        /// </summary>
        private static void SetDynamicColor(SvgElement element, Color color, Color pastelColor)
        {
            if (element is SvgText)
                return;
            element.Stroke = new SvgColourServer(ToDrawing(color));
            element.Fill = new SvgColourServer(ToDrawing(pastelColor));
            foreach (var child in element.Children)
                SetDynamicColor(child, color, pastelColor);
        }

        /// <summary>
        /// A theme colour that is not set draws grey.
        /// </summary>
        private static System.Drawing.Color ToDrawing(Color color)
        {
            if (color.IsDefault)
                color = Color.Gray;
            return System.Drawing.Color.FromArgb((int)(color.A * 255), (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
        }
    }
}
