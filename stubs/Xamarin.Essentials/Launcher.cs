// Stand-in for Xamarin.Essentials Browser and Launcher: each link is recorded and printed by StandInDevice
// (and handed to the host's OpenHandler, which plays Android's intent resolution, when one is set).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));
            StandInDevice.Open("Browser (" + launchMode + ")", new Uri(uri).AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));
            return Task.FromResult(StandInDevice.Open("Launcher", uri));
        }
    }
}
