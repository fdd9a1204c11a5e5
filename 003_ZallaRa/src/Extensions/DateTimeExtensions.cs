using System;

namespace ZallaRa.Extensions
{
    /// <summary>
    /// Converts between UTC and a building's wall-clock time. The building's zone is a time zone id
    /// or a UTC offset such as "+01:00"; a dst value above 0 means daylight saving applies.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// A UTC or unspecified time becomes the building's local time; a local time is taken to
        /// UTC first.
        /// </summary>
        public static DateTime ToTimeZone(this DateTime dateTime, string timeZone, int dst)
        {
            var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            return DateTime.SpecifyKind(utc + GetOffset(utc, timeZone, dst), DateTimeKind.Unspecified);
        }

        /// <summary>
        /// The building's wall-clock time becomes UTC.
        /// </summary>
        public static DateTime FromTimeZone(this DateTime dateTime, string timeZone, int dst)
        {
            return DateTime.SpecifyKind(dateTime - GetOffset(dateTime, timeZone, dst), DateTimeKind.Utc);
        }

        /// <summary>
        /// An API time (UTC; an unspecified one is taken as UTC) as the device's time; a missing one is now.
        /// </summary>
        public static DateTime UtcToLocal(this DateTime? time) =>
            time == null ? DateTime.Now : (time.Value.Kind == DateTimeKind.Local ? time.Value : DateTime.SpecifyKind(time.Value, DateTimeKind.Utc).ToLocalTime());

        /// <summary>
        /// E.g. "2d 3h", "1h 05m" or "12m"; a negative span reads as "0m".
        /// </summary>
        public static string ToStringDuration(this TimeSpan timeSpan)
        {
            if (timeSpan < TimeSpan.Zero)
                timeSpan = TimeSpan.Zero;
            if (timeSpan.Days > 0)
                return $"{timeSpan.Days}d {timeSpan.Hours}h";
            if (timeSpan.Hours > 0)
                return $"{timeSpan.Hours}h {timeSpan.Minutes:00}m";
            return $"{timeSpan.Minutes}m";
        }

        private static TimeSpan GetOffset(DateTime utc, string timeZone, int dst)
        {
            if (string.IsNullOrWhiteSpace(timeZone))
                return TimeSpan.Zero;

            try
            {
                var zone = TimeZoneInfo.FindSystemTimeZoneById(timeZone);
                return dst > 0 ? zone.GetUtcOffset(DateTime.SpecifyKind(utc, DateTimeKind.Utc)) : zone.BaseUtcOffset;
            }
            catch (Exception)
            {
                TimeSpan.TryParse(timeZone.Replace("UTC", "").TrimStart('+'), out var offset);
                return dst > 0 ? offset.Add(TimeSpan.FromHours(1)) : offset;
            }
        }
    }
}
