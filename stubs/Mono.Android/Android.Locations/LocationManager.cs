// Stand-in for the Android platform (Mono.Android): the location manager reports the provider states
// and locations that a caller feeds it through the test-provider API, as an emulator's location
// does. At start only the passive provider exists. Each listener hears of changes on the looper it
// registered with (at once when it gave none).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public interface ILocationListener : Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider)
        {
        }

        void OnProviderEnabled(string provider)
        {
        }

        void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>Estimated horizontal accuracy radius, in meters.</summary>
        public float Accuracy { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        readonly object _lock = new();
        readonly Dictionary<string, bool> _providers = new() { [PassiveProvider] = true };
        readonly List<(string Provider, ILocationListener Listener, Looper Looper)> _requests = new();

        internal LocationManager()
        {
        }

        public IList<string> GetProviders(bool enabledOnly)
        {
            lock (_lock)
                return _providers.Where(p => !enabledOnly || p.Value).Select(p => p.Key).ToList();
        }

        public bool IsProviderEnabled(string provider)
        {
            if (provider == null)
                throw new Java.Lang.IllegalArgumentException("invalid provider: null");
            lock (_lock)
                return _providers.TryGetValue(provider, out var enabled) && enabled;
        }

        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener, Looper looper)
        {
            lock (_lock)
            {
                if (!_providers.ContainsKey(provider))
                    throw new Java.Lang.IllegalArgumentException("provider \"" + provider + "\" does not exist");
                _requests.Add((provider, listener, looper));
            }
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_lock)
                _requests.RemoveAll(r => r.Listener == listener);
        }

        /// <summary>Adds a provider whose state and locations the caller sets (simplified from
        /// Android's addTestProvider(name, properties...)). It starts disabled.</summary>
        public void AddTestProvider(string provider)
        {
            lock (_lock)
                _providers.TryAdd(provider, false);
        }

        /// <summary>Turns a provider on or off; registered listeners hear OnProviderEnabled/Disabled.</summary>
        public void SetTestProviderEnabled(string provider, bool enabled)
        {
            lock (_lock)
            {
                if (!_providers.ContainsKey(provider))
                    throw new Java.Lang.IllegalArgumentException("provider \"" + provider + "\" does not exist");
                if (_providers[provider] == enabled)
                    return;
                _providers[provider] = enabled;
            }
            Deliver(provider, listener =>
            {
                if (enabled)
                    listener.OnProviderEnabled(provider);
                else
                    listener.OnProviderDisabled(provider);
            });
        }

        /// <summary>Reports a location from a provider; listeners registered for it get
        /// OnLocationChanged while it is enabled.</summary>
        public void SetTestProviderLocation(string provider, Location location)
        {
            lock (_lock)
            {
                if (!_providers.TryGetValue(provider, out var enabled))
                    throw new Java.Lang.IllegalArgumentException("provider \"" + provider + "\" does not exist");
                if (!enabled)
                    return;
            }
            Deliver(provider, listener => listener.OnLocationChanged(location));
        }

        void Deliver(string provider, Action<ILocationListener> report)
        {
            (ILocationListener Listener, Looper Looper)[] targets;
            lock (_lock)
                targets = _requests.Where(r => r.Provider == provider).Select(r => (r.Listener, r.Looper)).ToArray();
            foreach (var (listener, looper) in targets)
            {
                if (looper == null)
                    report(listener);
                else
                    new Handler(looper).Post(() => report(listener));
            }
        }
    }
}
