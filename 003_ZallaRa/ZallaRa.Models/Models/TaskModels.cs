using System;
using System.Collections.Generic;

namespace ZallaRa.Models
{
    /// <summary>
    /// A task of a building as the API gives it: a fault, a cleaning job or a catering order, for a space.
    /// Task_Status is "Open", "In progress", "Resolved" or "Cancelled"; Task_Owner is the email of the user
    /// who took it, null while nobody has.
    /// </summary>
    public class TaskModel
    {
        public int Task_Id { get; set; }
        public string Task_Type_Name { get; set; }
        public string Task_Category_Name { get; set; }
        public string Task_Status { get; set; }
        public string Task_Description { get; set; }
        public DateTime? Task_Due_Date { get; set; }
        public int Task_Priority { get; set; }
        public string Task_Owner { get; set; }
        public int Node_Id { get; set; }
        public string Space_Id { get; set; }
        public string Space_Name { get; set; }
        /// <summary>
        /// The equipment a fault was reported on, null for other tasks.
        /// </summary>
        public string Equip_Id { get; set; }
        public string Meta_Loc_Zone { get; set; }
        public string Resolve_Notes { get; set; }
        public DateTime Catering_Service_Time { get; set; }
        public DateTime Catering_Clearing_Time { get; set; }
        public string Catering_Notes { get; set; }
        public string Task_Cost_Code { get; set; }
        /// <summary>
        /// The booking a catering order belongs to.
        /// </summary>
        public string Booking_Id { get; set; }
    }

    public class TaskTypeModel
    {
        public string Task_Type_Name { get; set; }
        public int Task_Type_Requires_Cost_Code { get; set; }
    }

    /// <summary>
    /// A category of fault the user can report, with the problems (task types) it offers.
    /// </summary>
    public class TaskCategoryModel
    {
        public string Task_Category_Name { get; set; }
        public string ImageURI { get; set; }
        public List<TaskTypeModel> Task_Types { get; set; } = new List<TaskTypeModel>();
    }
}
