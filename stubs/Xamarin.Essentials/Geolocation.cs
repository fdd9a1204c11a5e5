// Stand-in for Xamarin.Essentials Geolocation, Location and GeolocationRequest: the device's position is
// StandInDevice.Location (DEVICE_LOCATION "lat,lon"); without one there is no fix and both calls return null.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }

    /// <summary>The stand-in's fix is at hand at once, the same whatever accuracy is asked for.</summary>
    public class GeolocationRequest
    {
        /// <summary>
        /// Both arguments are dropped, while Essentials keeps them as DesiredAccuracy and Timeout
        /// and uses them when it asks for a fix.
        /// </summary>
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Only latitude and longitude are given here, while Essentials' Location.ToString also
        /// lists altitude, accuracy, speed, course and time.
        /// </summary>
        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";

        /// <summary>Great-circle (haversine) distance between two points.</summary>
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            if (locationStart == null)
                throw new ArgumentNullException(nameof(locationStart));
            if (locationEnd == null)
                throw new ArgumentNullException(nameof(locationEnd));
            const double earthRadiusKm = 6371.0;
            double ToRadians(double degrees) => degrees * Math.PI / 180.0;
            var dLat = ToRadians(locationEnd.Latitude - locationStart.Latitude);
            var dLon = ToRadians(locationEnd.Longitude - locationStart.Longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(ToRadians(locationStart.Latitude)) * Math.Cos(ToRadians(locationEnd.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var km = earthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? km / 1.609344 : km;
        }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Copy(StandInDevice.Location));

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            return Task.FromResult(Copy(StandInDevice.Location));
        }

        static Location Copy(Location location) =>
            location == null ? null : new Location(location.Latitude, location.Longitude);
    }
}
