/*
 * Models a space and what it offers, all under the API's field names: its description, its
 * room-control states and choices, information and catering items, equipment and lockers. Each
 * control pairs a nullable current value on SpaceModel with a list of choices wrapped in a
 * SpaceSceneEnvelopeModel. The separate per-control models carry the same values as non-nullable
 * fields.
 */
using System;
using System.Collections.Generic;

namespace ZallaRa.Models
{
    /// <summary>
    /// A space of a building as the API lists it. The room-control values are null when the space has no
    /// such control.
    /// </summary>
    public class SpaceModel
    {
        public string Space_Id { get; set; }
        public string Space_Name { get; set; }
        public string Space_Type { get; set; }
        public int Space_Capacity { get; set; }
        public int Node_Id { get; set; }
        public string Meta_Loc_Zone { get; set; }
        /// <summary>
        /// An int rather than a bool, as are the feature flags below it.
        /// </summary>
        public int Meta_Bookable { get; set; }
        public string Space_Image { get; set; }
        public string Space_Custom_Info { get; set; }
        public int Space_Catering { get; set; }
        public int Space_Presentation_Aid { get; set; }
        public int Space_Hearing_Aid { get; set; }
        public int Space_Info { get; set; }
        public int Space_Lockers { get; set; }
        public int? Space_AV_Disp_Value { get; set; }
        /// <summary>
        /// The choices sit one level deeper, so the JSON shape is an object holding a Scenes array,
        /// not the array itself.
        /// </summary>
        public SpaceSceneEnvelopeModel Space_AV_Sources { get; set; }
        public int? Space_Light_Value { get; set; }
        public SpaceSceneEnvelopeModel Space_Light_Scenes { get; set; }
        public int? Space_Blind_Value { get; set; }
        /// <summary>
        /// Both temperatures are null for a space without that control.
        /// </summary>
        public float? Space_Temp_SP { get; set; }
        public float? Space_Temp_Value { get; set; }
    }

    /// <summary>
    /// Has no members, so deserialising a payload into it keeps none of the data.
    /// </summary>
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
        /// <summary>
        /// A string, while the current values on SpaceModel are ints, so matching a scene against
        /// Space_Light_Value needs a conversion.
        /// </summary>
        public string Value { get; set; }
    }

    public class SpaceSceneEnvelopeModel
    {
        /// <summary>
        /// Null when the payload has no Scenes array.
        /// </summary>
        public List<SpaceSceneModel> Scenes { get; set; }
    }

    public class SpaceAVModel
    {
        /// <summary>
        /// Unlike the SpaceModel fields these are non-nullable, so a missing field reads as 0.
        /// </summary>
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
        /// <summary>
        /// An int flag beside ImageURI, not a bool.
        /// </summary>
        public int Has_Image { get; set; }
        public string ActionURI { get; set; }
        public DateTime Available_From { get; set; }
        /// <summary>
        /// Non-nullable here, unlike NotificationModel's expiry, so a missing expiry deserialises
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime Expiry_Date { get; set; }
    }

    public class RoomServiceModel
    {
        public int Space_Catering_Id { get; set; }
        public string Space_Catering_Title { get; set; }
        public string Space_Catering_Message { get; set; }
        public string Space_Catering_Short_Message { get; set; }
        public string Space_Catering_Section { get; set; }
        /// <summary>
        /// A float amount with no currency of its own.
        /// </summary>
        public float Space_Catering_Cost { get; set; }
        /// <summary>
        /// These three switches are ints, not bools.
        /// </summary>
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
        /// <summary>
        /// Ties the equipment to the space it sits in, matching SpaceModel.Space_Id.
        /// </summary>
        public string Space_Id { get; set; }
        public string Meta_Loc_Zone { get; set; }
        public int Meta_Bookable { get; set; }
        public string Equip_Tag_No { get; set; }
        public string Equip_Mfr { get; set; }
        public int Equip_Maint_Interval_Hrs { get; set; }
        public float Meta_Loc_Height { get; set; }
        /// <summary>
        /// A bool, while Meta_Bookable on the same model is an int.
        /// </summary>
        public bool Equip_IsFavourite { get; set; }
    }

    public class LockerBankModel
    {
        /// <summary>
        /// Spelled without an underscore, unlike most fields; LockerModel carries the same name to
        /// link each locker to its bank.
        /// </summary>
        public string LockerBankId { get; set; }
        public string LockerBank_Name { get; set; }
        public string Space_Id { get; set; }
    }

    /// <summary>
    /// One locker of a bank; Locker_Claimed_By is the email of the user holding it, null while it is free.
    /// </summary>
    public class LockerModel
    {
        public string LockerBankId { get; set; }
        public string Locker_Id { get; set; }
        public string Locker_Name { get; set; }
        public string Locker_Claimed_By { get; set; }
    }
}
