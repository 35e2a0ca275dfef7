/*
 * Tracks the device position through Android's LocationManager and exposes the latest fix, its
 * time and an availability state. A nested listener registers for updates on every non-passive
 * provider, filters fixes by accuracy, records each accepted fix on the service and raises events.
 * The service's LocationChanged event owns one long-lived listener, created on the first
 * subscription and disposed on the last removal. TryGetLocation creates a short-lived listener and
 * races it against a timeout. Provider enable, disable and status callbacks recompute the state
 * and raise StateChanged only when it changes.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Locations;
using Android.OS;

namespace SolmeTix.Services
{
    public class LocationService : ILocationService
    {
        /// <summary>
        /// Bridges Android's listener callbacks to the service; constructing one starts listening
        /// at once, and disposing it stops listening.
        /// </summary>
        class LocationListener
            : Java.Lang.Object
            , Android.Locations.ILocationListener
            , ILocationListener
        {
            readonly LocationService _service;

            public event Action LocationChanged;
            Location _lastKnownLocation;
            public Location Location
            {
                get { return _lastKnownLocation; }
            }

            LocationManager _manager;
            IList<string> _providers;
            bool _paused;

            public LocationListener(LocationService service)
            {
                _service = service;

                StartGeolocatorListening();
            }


            /// <summary>
            /// Pause and resume do nothing when repeated, because of _paused; pausing drops the
            /// manager, so resuming fetches a fresh one and registers again.
            /// </summary>
            public void PauseListening()
            {
                if (_paused)
                    return;

                _paused = true;

                StopGeolocatorListening();
            }


            public void ResumeListening()
            {
                if (!_paused)
                    return;

                _paused = false;

                StartGeolocatorListening();
            }

            /// <summary>
            /// Does nothing while a manager is held. If the state check finds no non-passive
            /// provider, the manager is discarded and nothing is registered, but an Unauthorized
            /// state still registers. Callbacks go to the calling thread's looper, or to the main
            /// looper when that thread has none.
            /// </summary>
            void StartGeolocatorListening()
            {
                if (_manager != null)
                    return;

                _manager = GetManager();

                _service.UpdateServiceState(_manager);
                if (_service.State == LocationServiceState.NotAvailable)
                {
                    _manager = null;
                    return;
                }

                var looper = Looper.MyLooper() ?? Looper.MainLooper;
                // Each provider gets the service's minimum time and distance, for example 5000 ms
                // and 50 m for a desired accuracy of 50.
                for (var i = 0; i < _providers.Count; ++i)
                    _manager.RequestLocationUpdates(_providers[i], _service._minTime, _service._minDistance, this, looper);
            }

            void StopGeolocatorListening()
            {
                if (_manager == null)
                    return;

                for (var i = 0; i < _providers.Count; ++i)
                    _manager.RemoveUpdates(this);

                _manager.Dispose();
                _manager = null;
            }

            /// <summary>
            /// Also refreshes _providers, which the start and stop loops read, with the passive
            /// provider excluded.
            /// </summary>
            LocationManager GetManager()
            {
                var manager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
                _providers = manager.GetProviders(false).Where(s => s != LocationManager.PassiveProvider).ToArray();
                return manager;
            }

            /// <summary>
            /// Stores the fix on both the listener and the service before raising events, so
            /// handlers that read Location see it. The service's handlers run for fixes from any
            /// listener, including the temporary ones that TryGetLocation creates.
            /// </summary>
            void OnLocationChanged(Location location)
            {
                _lastKnownLocation = location;
                _service._lastKnownLocation = location;
                _service._lastLocationUpdateTime = DateTime.Now;

               // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
               // between the check and the call.
               var changed = LocationChanged;
                if (changed != null)
                    changed();

                changed = _service._handler;
                if (changed != null)
                    changed();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    StopGeolocatorListening();
                base.Dispose(disposing);
            }

            void Android.Locations.ILocationListener.OnLocationChanged(Android.Locations.Location location)
            {
                // Until a first fix is stored, any accuracy is accepted. After that, a fix whose
                // accuracy figure exceeds the desired value is dropped, for example 120 m against
                // 50 m. The Java object is disposed on both paths, after its coordinates are
                // copied.
                if (!_lastKnownLocation.Undefined && location.Accuracy > _service._desiredAccuracy)
                {
                    location.Dispose();
                    return;
                }

                var actual = new Location(location.Latitude, location.Longitude);
                location.Dispose();
                OnLocationChanged(actual);
            }

            /// <summary>
            /// Only non-passive providers affect the state, which is recomputed against the current
            /// manager.
            /// </summary>
            void Android.Locations.ILocationListener.OnProviderDisabled(string provider)
            {
                if (provider == LocationManager.PassiveProvider)
                    return;

                _service.UpdateServiceState(_manager);
            }

            void Android.Locations.ILocationListener.OnProviderEnabled(string provider)
            {
                if (provider == LocationManager.PassiveProvider)
                    return;

                _service.UpdateServiceState(_manager);
            }

            void Android.Locations.ILocationListener.OnStatusChanged(string provider, Availability status, Bundle extras)
            {
                // Available maps to enable and OutOfService maps to disable; any other status is
                // ignored.
                switch (status)
                {
                    case Availability.Available:
                        ((Android.Locations.ILocationListener)this).OnProviderEnabled(provider);
                        break;

                    case Availability.OutOfService:
                        ((Android.Locations.ILocationListener)this).OnProviderDisabled(provider);
                        break;
                }
            }
        }

        private Location _lastKnownLocation;
        private LocationServiceState _state;
        private DateTime _lastLocationUpdateTime;

        private ILocationListener _listener;
        private Action _handler;

        /// <summary>
        /// Used both as the threshold for fix accuracy and, cast to float, as the minimum distance
        /// between updates.
        /// </summary>
        private readonly double _desiredAccuracy;
        private long _minTime;
        private float _minDistance;

        /// <param name="desiredAccuracy">Accuracy is expressed in meters.</param>
        public LocationService(double desiredAccuracy, long updateFrequencyInMilliseconds = 5000)
        {
            _desiredAccuracy = desiredAccuracy;
            _minTime = updateFrequencyInMilliseconds;
            _minDistance = (float)desiredAccuracy;
            // Computes the initial state from a manager fetched just for this call; no handler can
            // be attached yet, so no StateChanged is observed here.
            UpdateServiceState(null);
        }

        public LocationServiceState State { get { return _state; } }
        public event Action StateChanged;
        public double Accuracy { get; private set; }

        /// <summary>
        /// The first subscriber creates the shared listener, which starts location updates;
        /// removing the last subscriber disposes it, which stops updates. Subscribers are kept in
        /// _handler, which the listener invokes.
        /// </summary>
        public event Action LocationChanged
        {
            add
            {
                if (_listener == null)
                    _listener = CreateListener();
                _handler += value;
            }
            remove
            {
                _handler -= value;
                if (_handler == null && _listener != null)
                {
                    ((IDisposable)_listener).Dispose();
                    _listener = null;
                }
            }
        }

        public ILocationListener CreateListener()
        {
            return new LocationListener(this);
        }

        /// <summary>
        /// The wait ends on whichever comes first, a fix or the timeout in milliseconds. The result
        /// is the service's last known Location, so on a timeout it may be an older fix. Cancelling
        /// afterwards cancels the delay or the pending wait for a fix.
        /// </summary>
        public Task<Location> TryGetLocation(int timeout)
        {
            var cts = new System.Threading.CancellationTokenSource();

            var locationWhenPossible = LocationWhenPossible(cts.Token);
            var delay = Task.Delay(timeout, cts.Token);
            return Task<Location>.Factory.ContinueWhenAny(new[] { locationWhenPossible, delay }, task =>
            {
                var result = Location;
                cts.Cancel();
                return result;
            });
        }

        /// <summary>
        /// Completes with the temporary listener's first accepted fix, then unsubscribes and
        /// disposes the listener. Cancellation does the same but marks the task canceled; the
        /// TrySet calls keep whichever path runs second from throwing.
        /// </summary>
        private Task LocationWhenPossible(System.Threading.CancellationToken cancel)
        {
            var tcs = new TaskCompletionSource<Location>();

            var listener = CreateListener();
            Action locationChanged = null;
            locationChanged = () =>
            {
                listener.LocationChanged -= locationChanged;
                Location result = listener.Location;
                ((IDisposable)listener).Dispose();
                tcs.TrySetResult(result);
            };
            listener.LocationChanged += locationChanged;
            cancel.Register(() =>
            {
                listener.LocationChanged -= locationChanged;
                ((IDisposable)listener).Dispose();
                tcs.TrySetCanceled();
            });
            return tcs.Task;
        }

        public Location Location
        {
            get { return _lastKnownLocation; }
        }

        public DateTime LastLocationUpdateTime
        {
            get { return _lastLocationUpdateTime; }
        }

        void UpdateServiceState(LocationManager manager)
        {
            var newState = ConvertAuthorizationStatus(manager);
            if (_state != newState)
            {
                _state = newState;
                if (StateChanged != null)
                    StateChanged();
            }
        }

        /// <summary>
        /// Disposes the manager only when it fetched the manager itself. Example: providers gps,
        /// network and passive with only network enabled gives Active; none enabled gives
        /// Unauthorized; only passive gives NotAvailable.
        /// </summary>
        LocationServiceState ConvertAuthorizationStatus(LocationManager manager)
        {
            var dispose = false;
            if (manager == null)
            {
                manager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
                dispose = true;
            }

            try
            {
                var providers = manager.GetProviders(false).Where(s => s != LocationManager.PassiveProvider).ToArray();
                if (providers.Length == 0)
                    return LocationServiceState.NotAvailable;

                var activeProvider = providers.Any(manager.IsProviderEnabled);
                if (!activeProvider)
                    return LocationServiceState.Unauthorized;

                return LocationServiceState.Active;
            }
            finally
            {
                if (dispose)
                    manager.Dispose();
            }
        }
    }
}
