/*
 * Declares the location and network service contracts and the values they pass. The location
 * service gives state, accuracy, position and update time with change events, hands out listeners
 * and can await one fix. The network service reports reachability both by an awaited query and as
 * a cached last value.
 */
namespace SolmeTix.Services
{
    /// <summary>
    /// A position in degrees; the default value is undefined.
    /// </summary>
    public struct Location
    {
        /// <summary>
        /// Only the two-argument constructor sets this, so default(Location) has Latitude 0,
        /// Longitude 0 and Undefined true, whereas new Location(0, 0) is the same point but
        /// defined.
        /// </summary>
        readonly bool _defined;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            _defined = true;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool Undefined => !_defined;
    }

    public enum LocationServiceState
    {
        Unknown,
        NotAvailable,
        Unauthorized,
        Active,
    }

    public interface ILocationListener
    {
        Location Location { get; }
        event Action LocationChanged;
    }

    public interface ILocationService
    {
        LocationServiceState State { get; }
        event Action StateChanged;
        double Accuracy { get; }
        event Action LocationChanged;
        ILocationListener CreateListener();

        /// <summary>
        /// The next location, or the last known one when none arrives within the timeout in
        /// milliseconds.
        /// </summary>
        Task<Location> TryGetLocation(int timeout);

        Location Location { get; }
        DateTime LastLocationUpdateTime { get; }
    }

    public enum NetworkStatus
    {
        Unknown,
        NotReachable,
        ReachableViaWiFiNetwork,
        ReachableViaCarrierDataNetwork,
    }

    public interface INetworkService
    {
        event Action NetworkStatusChanged;
        Task<NetworkStatus> GetNetworkStatus();
        NetworkStatus LastKnownNetworkStatus { get; }
    }
}
