/*
 * Builds a data template that shows each scene as a horizontal row: its icon image followed by its
 * name, both bound to the item's properties.
 */
using System.Diagnostics.CodeAnalysis;
using Akavache;
using FFImageLoading.Transformations;
using SelroVik.Common;
using SelroVik.Converters.TemplateConverters;
using SelroVik.Data;
using SelroVik.Interfaces;
using SelroVik.Services;
using ZallaRa.Models;
using Sharpnado.Shadows;
using SkiaSharp;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
	public partial class RoomAVPage : ContentPage
	{
		private static DataTemplate CreateSceneItemTemplate()
		{
			// The factory runs each time the template's content is created, so each displayed item
			// gets its own image and label.
			return new DataTemplate(() =>
			{
				var icon = new Image();
				icon.SetBinding(Image.SourceProperty, new Binding(nameof(SpaceSceneModel.Icon)));

				var name = new Label();
				name.SetBinding(Label.TextProperty, new Binding(nameof(SpaceSceneModel.Name)));

				return new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = { icon, name }
				};
			});
		}
	}
}
