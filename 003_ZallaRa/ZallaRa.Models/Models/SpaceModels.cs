using System;
using System.Collections.Generic;

namespace ZallaRa.Models
{
    public class SpaceModel
    {
    }

    public class SpaceStateModel
    {
    }

    /// <summary>
    /// One choice of a room control: an AV source, a lighting scene or a blind position.
    /// </summary>
    public class SpaceSceneModel
    {
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class SpaceSceneEnvelopeModel
    {
        public List<SpaceSceneModel> Scenes { get; set; }
    }

    public class SpaceAVModel
    {
        public int Space_AV_Disp_Value { get; set; }
        public int Space_AV_Source_Value { get; set; }
        public float Space_AV_Vol_Value { get; set; }
    }

    public class SpaceLightingModel
    {
        public int Space_Light_Value { get; set; }
    }

    public class SpaceBlindsModel
    {
        public int Space_Blind_Value { get; set; }
    }

    public class SpaceTemperatureModel
    {
        public float Space_Temp_SP { get; set; }
        public float Space_Temp_Value { get; set; }
    }

    public class SpaceInformationModel
    {
        public int Space_Info_Id { get; set; }
        public int Node_Id { get; set; }
        public string Space_Info_Title { get; set; }
        public string Space_Info_Message { get; set; }
        public string Space_Info_Short_Message { get; set; }
        public string ImageURI { get; set; }
        public int Has_Image { get; set; }
        public string ActionURI { get; set; }
        public DateTime Available_From { get; set; }
        public DateTime Expiry_Date { get; set; }
    }

    public class RoomServiceModel
    {
        public int Space_Catering_Id { get; set; }
        public string Space_Catering_Title { get; set; }
        public string Space_Catering_Message { get; set; }
        public string Space_Catering_Short_Message { get; set; }
        public string Space_Catering_Section { get; set; }
        public float Space_Catering_Cost { get; set; }
        public int Space_Catering_IsEnabled { get; set; }
        public int Space_Catering_IsPreBookable { get; set; }
        public int Space_Catering_IsRoomService { get; set; }
        public string ImageURI { get; set; }
    }

    public class EquipmentModel
    {
        public string Equip_Id { get; set; }
        public string Equip_Name { get; set; }
        public string Equip_Type { get; set; }
        public string Equip_Class { get; set; }
        public int Node_Id { get; set; }
        public string Space_Id { get; set; }
        public string Meta_Loc_Zone { get; set; }
        public int Meta_Bookable { get; set; }
    }

    public class LockerBankModel
    {
        public string LockerBankId { get; set; }
    }

    public class LockerModel
    {
        public string LockerBankId { get; set; }
    }
}
