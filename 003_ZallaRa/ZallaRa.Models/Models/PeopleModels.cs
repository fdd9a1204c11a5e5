/*
 * Holds people data: a PersonModel whose email and name fields are fixed once it is constructed,
 * and a VisitModel carrying a visit's fields under the API's names.
 */
using System;
using Newtonsoft.Json;

namespace ZallaRa.Models
{
    public class PersonModel
    {
        /// <summary>
        /// The email-only overload passes null for all three name parts.
        /// </summary>
        public PersonModel(string email) : this(email, null, null, null)
        {
        }

        /// <summary>
        /// Json.NET builds the object through this constructor, matching JSON properties to the
        /// parameters by name without regard to case, which is the only way the get-only properties
        /// get filled.
        /// </summary>
        [JsonConstructor]
        public PersonModel(string email, string firstName, string lastName, string displayName)
        {
            Email = email;
            FirstName = firstName;
            LastName = lastName;
            DisplayName = displayName;
        }

        public string Email { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string DisplayName { get; }
        /// <summary>
        /// The only settable member, so it is the only one that can change after construction;
        /// Json.NET fills it after the constructor runs.
        /// </summary>
        public string CompanyName { get; set; }
    }

    /// <summary>
    /// A visitor's visit to a building: who comes, when, to whom and in what state (Awaiting approval,
    /// Approved, Checked in, Checked out, Cancelled or Denied). Times are UTC.
    /// </summary>
    public class VisitModel
    {
        public string Visit_Id { get; set; }
        public int Node_Id { get; set; }
        public string Visitor_First_Name { get; set; }
        public string Visitor_Last_Name { get; set; }
        public string Visitor_Email { get; set; }
        public string Visitor_Company { get; set; }
        public string Visit_Host_Name { get; set; }
        public string Visit_Host_Email { get; set; }
        /// <summary>
        /// Non-nullable, so a missing date deserialises as DateTime.MinValue.
        /// </summary>
        public DateTime Visit_Start_Date { get; set; }
        public DateTime Visit_End_Date { get; set; }
        public string Visit_Status { get; set; }
        public bool Visit_IsCheckedIn { get; set; }
        public string Visit_Approval_Comments { get; set; }
        public string Booking_Name { get; set; }
        public string Visit_Arrival_Location { get; set; }
    }
}
