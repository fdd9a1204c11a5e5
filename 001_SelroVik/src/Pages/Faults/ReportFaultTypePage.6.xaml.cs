/*
 * Supplies a shared item template that shows each task category as an icon above its name, bound
 * by property name to the category's ImageURI and Task_Category_Name.
 */
using ZallaRa.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Faults
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty("SpaceId", "sp")]
    [QueryProperty("EquipmentId", "eq")]
    public partial class ReportFaultTypePage : ContentPage
    {
        /// <summary>
        /// One static template serves every page instance, while the lambda runs for each item
        /// view, so every item gets its own Image and Label.
        /// </summary>
        private static readonly DataTemplate TaskCategoryTemplate = new DataTemplate(() =>
        {
            var icon = new Image();
            icon.SetBinding(Image.SourceProperty, nameof(TaskCategoryModel.ImageURI));

            var name = new Label();
            name.SetBinding(Label.TextProperty, nameof(TaskCategoryModel.Task_Category_Name));

            // StackLayout defaults to vertical orientation, placing the icon above the name.
            return new StackLayout
            {
                Children = { icon, name }
            };
        });
    }
}
