/*
 * Wraps one catering menu entry for display, copying its fields from a RoomServiceModel, turning
 * the model's numeric flags into booleans and formatting a price with the selected building's
 * currency.
 */
using System.Runtime.CompilerServices;
using SelroVik.Services;
using ZallaRa.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace SelroVik.ViewModels.Controls
{
    public class RoomCateringItemViewModel : ReactiveViewModel
    {
        private readonly string _currency;

        /// <summary>
        /// ReactiveUI.Fody weaves change notices into this property, so bound views follow changes.
        /// </summary>
        [Reactive] public int OrderNum { get; set; }
        
        public ImageSource Image { get; }
        public int Space_Catering_Id { get; }
        public string Space_Catering_Title { get; }
        public string Space_Catering_Message { get; }
        public bool Space_Catering_IsEnabled { get; }
        public bool Space_Catering_IsPreBookable { get; }
        public bool Space_Catering_IsRoomService { get; }
        public string Space_Catering_Section { get; }
        public float Space_Catering_Cost { get; set; }
        public string Space_Catering_Short_Message { get; set; }

        /// <summary>
        /// Currency prefix plus the cost to two decimals; a cost of 3.5 shows as the prefix
        /// followed by 3.50.
        /// </summary>
        public string Price => $"{_currency}{Space_Catering_Cost:F2}";

        public RoomCateringItemViewModel(RoomServiceModel model) : base(null)
        {
            Image = model.ImageURI;
            Space_Catering_Id = model.Space_Catering_Id;
            Space_Catering_Title = model.Space_Catering_Title;
            Space_Catering_Message = model.Space_Catering_Message;
            // Any value above zero counts as true, so 0 and negative values are false.
            Space_Catering_IsEnabled = model.Space_Catering_IsEnabled > 0;
            Space_Catering_IsPreBookable = model.Space_Catering_IsPreBookable > 0;
            Space_Catering_IsRoomService = model.Space_Catering_IsRoomService > 0;
            Space_Catering_Section = model.Space_Catering_Section;
            Space_Catering_Cost = model.Space_Catering_Cost;
            Space_Catering_Short_Message = model.Space_Catering_Short_Message;

            // Read once here, so a later change of building does not alter Price for this item.
            _currency = BuildingService.Instance.SelectedBuilding.CateringCurrency;
        }
    }
}
