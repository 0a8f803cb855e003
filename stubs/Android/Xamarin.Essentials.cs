// Stand-in for the device side of Xamarin.Essentials: the position and picked file are what the user gave (Host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Does nothing in this stub; the real Xamarin.Essentials Init keeps the activity for its
        /// later calls.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) { }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "appdata")).FullName;
    }

    public class FeatureNotSupportedException : NotSupportedException { }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException { }

    public enum GeolocationAccuracy { Lowest = 1 }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) { }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(
            Host.Gps is var (latitude, longitude) ? new Location { Latitude = latitude, Longitude = longitude }
            : throw new FeatureNotEnabledException("Location services are not enabled on device."));

        /// <summary>
        /// Unlike Xamarin.Essentials, which returns a cached fix or null, this reads Host.Gps like
        /// a fresh request and throws when it is null.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => GetLocationAsync(null);
    }

    public struct DevicePlatform
    {
        public static DevicePlatform Android { get; } = new DevicePlatform();
    }

    public class FilePickerFileType
    {
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) { }
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);
    }

    public static class FilePicker
    {
        /// <summary>
        /// The options are ignored, so no file type filter applies, unlike the real picker.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var picked = Host.Picked;
            Host.Picked = null;
            return Task.FromResult(picked == null ? null : new FileResult(picked));
        }
    }
}
