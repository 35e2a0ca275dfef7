/*
 * Reports Android network reachability and tells subscribers when it changes. A connectivity
 * broadcast receiver is registered only while at least one handler is attached to
 * NetworkStatusChanged. Each broadcast starts a background re-query of the active network, which
 * updates the cached status, and then the handlers are called.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using SolmeTix;

namespace SolmeTix.Services
{
    public class NetworkService : INetworkService
    {
        NetworkStatusBroadcastReceiver _receiver;
        NetworkStatus _state;

        public NetworkService()
        {
        }

        Action _networkStatusChangedHandler;

        public event Action NetworkStatusChanged
        {
            add
            {
                // The first subscriber starts the monitor. StartMonitor returns early if a
                // receiver already exists.
                if (_networkStatusChangedHandler == null)
                {
                    StartMonitor();
                }

                _networkStatusChangedHandler += value;
            }
            remove
            {
                _networkStatusChangedHandler -= value;

                // Removing the last handler leaves the delegate null, which unregisters the
                // receiver.
                if (_networkStatusChangedHandler == null)
                {
                    StopMonitor();
                }
            }
        }

        void StartMonitor()
        {
            if (_receiver != null)
                return;

            _receiver = new NetworkStatusBroadcastReceiver();
            _receiver.ConnectionStatusChanged += OnNetworkStatusChanged;
            Android.App.Application.Context.RegisterReceiver(_receiver, new IntentFilter(ConnectivityManager.ConnectivityAction));
        }

        void StopMonitor()
        {
            if (_receiver == null)
                return;

            // The receiver is unregistered before its reference is dropped, so the application
            // context no longer delivers broadcasts to it.
            Android.App.Application.Context.UnregisterReceiver(_receiver);
            _receiver.ConnectionStatusChanged -= OnNetworkStatusChanged;
            _receiver = null;
        }

        async void OnNetworkStatusChanged()
        {
            // Handlers run only after the refreshed status is stored, so a handler that reads
            // LastKnownNetworkStatus sees the new value.
            await GetNetworkStatus();

            if (_networkStatusChangedHandler != null)
                _networkStatusChangedHandler();
        }

        public Task<NetworkStatus> GetNetworkStatus()
        {
            return Task.Factory.StartNew(() =>
            {
                return UpdateNetworkStatus();
            });
        }

        /// <summary>
        /// Holds the default value until GetNetworkStatus has completed at least once.
        /// </summary>
        public NetworkStatus LastKnownNetworkStatus => _state;


        NetworkStatus UpdateNetworkStatus()
        {
            _state = NetworkStatus.Unknown;

            var info =
                ((ConnectivityManager)(Android.App.Application.Context.GetSystemService(Context.ConnectivityService)))
                .ActiveNetworkInfo;
            if (info != null && info.IsConnectedOrConnecting)
            {
                // Any connected type other than Wifi, such as mobile or ethernet, is reported as
                // carrier data.
                _state = (info.Type == ConnectivityType.Wifi) ? NetworkStatus.ReachableViaWiFiNetwork : NetworkStatus.ReachableViaCarrierDataNetwork;
            }
            else
            {
                _state = NetworkStatus.NotReachable;
            }

            return _state;
        }
    }

    [BroadcastReceiver]
    class NetworkStatusBroadcastReceiver : BroadcastReceiver
    {
        public event Action ConnectionStatusChanged;

        public override void OnReceive(Context context, Intent intent)
        {
            // A broadcast that arrives with no subscriber is ignored.
            ConnectionStatusChanged?.Invoke();
        }
    }
}
