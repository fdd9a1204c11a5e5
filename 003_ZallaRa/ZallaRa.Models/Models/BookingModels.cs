/*
 * Carries booking data under the API's own field names: a booking with its times, owner and
 * attendee lists, plus a reference to a booked resource.
 */
using System;
using System.Collections.Generic;

namespace ZallaRa.Models
{
    public class BookingModel
    {
        public string Booking_Id { get; set; }
        public string Booking_Name { get; set; }
        /// <summary>
        /// Nullable, so a missing or null time stays null instead of becoming DateTime.MinValue.
        /// </summary>
        public DateTime? Booking_Start { get; set; }
        public DateTime? Booking_End { get; set; }
        /// <summary>
        /// The all-day and private flags are ints, unlike the bool Booking_IsCheckedIn.
        /// </summary>
        public int Booking_All_Day { get; set; }
        public int Booking_IsPrivate { get; set; }
        public bool Booking_IsCheckedIn { get; set; }
        public string Booking_Status { get; set; }
        public int Booking_Party_Count { get; set; }
        public string Booking_Owner_Id { get; set; }
        public string Booking_Owner_Email { get; set; }
        public string Booking_Owner_Name { get; set; }
        public string CreatedBy { get; set; }
        public int Node_Id { get; set; }
        public string Space_Id { get; set; }
        /// <summary>
        /// Attendees and visitors are kept in separate lists of the same PersonModel type; either
        /// may be null.
        /// </summary>
        public List<PersonModel> Booking_Parties { get; set; }
        public List<PersonModel> Booking_Parties_Visitors { get; set; }
    }

    /// <summary>
    /// A resource booked as part of a booking, such as a piece of equipment.
    /// </summary>
    public class BookingPartyModel
    {
        public string Booking_Resource_Id { get; set; }
    }
}
