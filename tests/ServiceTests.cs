/*
 * Checks the app's platform services. These are logging to standard error with a priority and the
 * app label as tag, main-thread dispatch, one-shot timers, the shared-preferences key-value store,
 * location from a GPS test provider and network status from an emulated connection. The location
 * and network tests drive platform test hooks and wait on the main looper for the callbacks.
 */
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Preferences;
using SolmeTix.Services;

namespace SolmeTix.Tests;

public class ServiceTests
{
    [Fact]
    public void LogServiceWritesPriorityTagAndMessage()
    {
        var error = Console.Error;
        var written = new StringWriter();
        // Standard error is swapped for a writer and restored in finally, so later tests write to
        // the real stream.
        Console.SetError(written);
        try
        {
            Log.Message("plain");
            Service<ILogService>.GetInstance().Message("bad", LogMessageType.Error);
        }
        finally
        {
            Console.SetError(error);
        }
        var tag = Application.Context.ApplicationInfo.LoadLabel(Application.Context.PackageManager);
        // Log.Message without a type writes V and the error type writes E, each tagged with the
        // app's label.
        Assert.Equal($"V/{tag}: plain{Environment.NewLine}E/{tag}: bad{Environment.NewLine}", written.ToString());
    }

    [Fact]
    public void DispatcherRunsOnTheMainThread()
    {
        var dispatcher = Service<IMainThreadDispatcher>.GetInstance();
        var onMain = false;
        // Called from the test thread, the action is queued to the main looper.
        dispatcher.BeginInvoke(() => onMain = dispatcher.IsMainThread);
        Assert.False(dispatcher.IsMainThread);
        MainLoop.WaitFor(() => onMain);
        MainLoop.Run(() =>
        {
            var ran = false;
            dispatcher.BeginInvoke(() => ran = true);
            // On the main thread, the action runs before BeginInvoke returns.
            Assert.True(ran);
        });
    }

    [Fact]
    public void TimerRunsTheActionOnceAfterTheDelayOnTheMainThread()
    {
        var runs = new List<(long Ms, bool OnMain)>();
        var clock = Stopwatch.StartNew();
        Service<ITimerFactory>.GetInstance().SheduleAction(() => runs.Add((clock.ElapsedMilliseconds, Looper.MainLooper.IsCurrentThread)), 100);
        MainLoop.WaitFor(() => runs.Count > 0);
        // Sleeps beyond another 100 ms period, so a repeat would be seen.
        Thread.Sleep(150);
        var run = Assert.Single(MainLoop.Run(() => runs.ToArray()));
        // The looper counts whole milliseconds.
        Assert.True(run.Ms >= 99 && run.OnMain);
    }

    [Fact]
    public void KeyValueStoreKeepsValuesAndReportsChanges()
    {
        var store = Service<IAppKeyValueStore>.GetInstance();
        var changed = new List<string>();
        // The store comes from the service locator, so the handler is removed at the end.
        store.ValueChanged += changed.Add;
        store["job"] = "one";
        Assert.Equal("one", store["job"]);
        // A fresh store sees the value, so values live in shared preferences, not in the instance.
        Assert.Equal("one", new SharedPreferencesKeyValueStore()["job"]);
        Assert.Equal(new[] { "job" }, changed);
        store.ValueChanged -= changed.Add;
    }

    [Fact]
    public void KeyValueStoreRemovesOnNullAndIsSilentWhenNothingChanges()
    {
        var store = new SharedPreferencesKeyValueStore();
        var changed = new List<string>();
        store.ValueChanged += changed.Add;
        store["rule"] = "a";
        // Setting the same value again raises no event.
        store["rule"] = "a";
        store["rule"] = null;
        // A null value removes the key from the default shared preferences.
        Assert.Null(PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetString("rule", null));
        store["rule"] = null;
        // One event for the first set and one for the removal.
        Assert.Equal(new[] { "rule", "rule" }, changed);
    }

    static LocationManager Gps(bool enabled)
    {
        var manager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
        // Registers a test GPS provider whose state and fixes the tests control.
        manager.AddTestProvider(LocationManager.GpsProvider);
        manager.SetTestProviderEnabled(LocationManager.GpsProvider, enabled);
        return manager;
    }

    static void Fix(LocationManager manager, double latitude, float accuracy)
        => manager.SetTestProviderLocation(LocationManager.GpsProvider, new Android.Locations.Location(LocationManager.GpsProvider) { Latitude = latitude, Longitude = 1, Accuracy = accuracy });

    [Fact]
    public void LocationServiceFollowsProviderStateAndReportsUpdates()
    {
        var manager = Gps(false);
        var service = new LocationService(50);
        // A disabled provider reads as Unauthorized.
        Assert.Equal(LocationServiceState.Unauthorized, service.State);
        var states = 0;
        service.StateChanged += () => states++;
        var fixes = new List<double>();
        Action changed = () => fixes.Add(service.Location.Latitude);
        service.LocationChanged += changed;
        manager.SetTestProviderEnabled(LocationManager.GpsProvider, true);
        MainLoop.WaitFor(() => service.State == LocationServiceState.Active);
        // Enabling the provider raised exactly one state change.
        Assert.Equal(1, states);

        Fix(manager, 10, 500);
        Fix(manager, 11, 500);
        Fix(manager, 12, 5);
        MainLoop.WaitFor(() => fixes.Count == 2);
        // The first fix is taken whatever its accuracy; a later coarser one is dropped.
        Assert.Equal(new[] { 10.0, 12.0 }, fixes);
        service.LocationChanged -= changed;
        Fix(manager, 13, 5);
        // Run goes after any callback already queued on the main looper, so a reported fix of 13
        // would show here.
        MainLoop.Run(() => Assert.Equal(2, fixes.Count));
    }

    [Fact]
    public async Task TryGetLocationGivesTheFixOrTheLastKnownAtTimeout()
    {
        var manager = Gps(true);
        var service = new LocationService(50);
        // No fix within 50 ms gives an undefined location.
        Assert.True((await service.TryGetLocation(50)).Undefined);

        var clock = Stopwatch.StartNew();
        var pending = service.TryGetLocation(5000);
        Fix(manager, 20, 5);
        var location = await pending;
        Assert.Equal((20.0, 1.0), (location.Latitude, location.Longitude));
        // The wait ends with the fix, well before its 5000 ms timeout.
        Assert.True(clock.ElapsedMilliseconds < 4000);

        // With no new fix in time, the last known location is returned.
        Assert.Equal(20.0, (await service.TryGetLocation(50)).Latitude);
    }

    [Fact]
    public void NetworkServiceReportsStatusChanges()
    {
        var connectivity = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
        var service = new NetworkService();
        var changes = 0;
        Action changed = () => changes++;
        service.NetworkStatusChanged += changed;
        try
        {
            connectivity.SetEmulatedNetwork(ConnectivityType.Mobile);
            MainLoop.WaitFor(() => changes == 1);
            // The mobile network maps to the carrier data status.
            Assert.Equal(NetworkStatus.ReachableViaCarrierDataNetwork, service.LastKnownNetworkStatus);
            service.NetworkStatusChanged -= changed;
            // After unsubscribing, a switch to Wi-Fi is not counted.
            connectivity.SetEmulatedNetwork(ConnectivityType.Wifi);
            Thread.Sleep(50);
            Assert.Equal(1, changes);
        }
        finally
        {
            // Restores Wi-Fi so later tests start from the same network.
            connectivity.SetEmulatedNetwork(ConnectivityType.Wifi);
        }
    }

    [Fact]
    public async Task NetworkStatusMapsWifiOtherNetworksAndNone()
    {
        var connectivity = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
        var service = new NetworkService();
        try
        {
            connectivity.SetEmulatedNetwork(ConnectivityType.Wifi);
            Assert.Equal(NetworkStatus.ReachableViaWiFiNetwork, await service.GetNetworkStatus());
            connectivity.SetEmulatedNetwork(ConnectivityType.Ethernet);
            // Ethernet, like mobile, maps to the carrier data status.
            Assert.Equal(NetworkStatus.ReachableViaCarrierDataNetwork, await service.GetNetworkStatus());
            connectivity.SetEmulatedNetwork(null);
            Assert.Equal(NetworkStatus.NotReachable, await service.GetNetworkStatus());
            // Querying also updates the last known status.
            Assert.Equal(NetworkStatus.NotReachable, service.LastKnownNetworkStatus);
        }
        finally
        {
            connectivity.SetEmulatedNetwork(ConnectivityType.Wifi);
        }
    }
}
