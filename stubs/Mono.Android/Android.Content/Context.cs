// Stand-in for the Android platform (Mono.Android): contexts, intents and broadcasts. Every context
// here leads to the one application context, which owns the system services, the registered
// receivers and the shared preferences.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";

        public abstract ApplicationInfo ApplicationInfo { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract Resources Resources { get; }

        /// <returns>the service, or null for a name this device does not offer</returns>
        public abstract Java.Lang.Object GetSystemService(string name);

        /// <returns>the current sticky intent for the filter; this device keeps none, so null</returns>
        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);

        public abstract void UnregisterReceiver(BroadcastReceiver receiver);

        public abstract void SendBroadcast(Intent intent);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base)
        {
            BaseContext = @base;
        }

        public Context BaseContext { get; }

        public override ApplicationInfo ApplicationInfo => BaseContext.ApplicationInfo;
        public override PackageManager PackageManager => BaseContext.PackageManager;
        public override string PackageName => BaseContext.PackageName;
        public override Resources Resources => BaseContext.Resources;
        public override Java.Lang.Object GetSystemService(string name) => BaseContext.GetSystemService(name);
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => BaseContext.RegisterReceiver(receiver, filter);
        public override void UnregisterReceiver(BroadcastReceiver receiver) => BaseContext.UnregisterReceiver(receiver);
        public override void SendBroadcast(Intent intent) => BaseContext.SendBroadcast(intent);
    }

    /// <summary>The platform's side of the application context.</summary>
    internal sealed class ContextImpl : Context
    {
        readonly object _lock = new();
        readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> _receivers = new();
        readonly Dictionary<string, Java.Lang.Object> _services = new();
        readonly Dictionary<string, SharedPreferencesImpl> _preferences = new();

        public ContextImpl()
        {
            var label = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
            ApplicationInfo = new ApplicationInfo(label);
            // The package name here is built from the entry assembly's name, for example "My App"
            // gives "com.example.myapp", whereas Android reads it from the app's manifest.
            PackageName = "com.example." + new string(label.ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());
            PackageManager = new PackageManager();
            Resources = new Resources(false);
        }

        internal Android.App.Application Application { get; set; }

        public override ApplicationInfo ApplicationInfo { get; }
        public override PackageManager PackageManager { get; }
        public override string PackageName { get; }
        public override Resources Resources { get; }

        public override Java.Lang.Object GetSystemService(string name)
        {
            lock (_lock)
            {
                if (_services.TryGetValue(name, out var service))
                    return service;
                service = name switch
                {
                    LocationService => new Android.Locations.LocationManager(),
                    ConnectivityService => new Android.Net.ConnectivityManager(Application),
                    _ => null,
                };
                if (service != null)
                    _services[name] = service;
                return service;
            }
        }

        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_lock)
                _receivers.Add((receiver, filter));
            return null;
        }

        public override void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_lock)
            {
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>Delivers to each receiver whose filter has the intent's action, on the main
        /// looper's thread when there is one (as Android does), else at once.</summary>
        public override void SendBroadcast(Intent intent)
        {
            BroadcastReceiver[] targets;
            lock (_lock)
                targets = _receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToArray();

            var main = Android.OS.Looper.MainLooper;
            foreach (var receiver in targets)
            {
                // On the main thread, or with no main looper, this stub runs OnReceive before
                // SendBroadcast returns, unlike Android, whose sendBroadcast is asynchronous and
                // returns before any receiver has run.
                if (main == null || main.IsCurrentThread)
                    receiver.OnReceive(Application, intent);
                else
                    new Android.OS.Handler(main).Post(() => receiver.OnReceive(Application, intent));
            }
        }

        internal ISharedPreferences GetPreferences(string name)
        {
            lock (_lock)
            {
                if (!_preferences.TryGetValue(name, out var preferences))
                    _preferences[name] = preferences = new SharedPreferencesImpl();
                return preferences;
            }
        }
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly string _action;

        public IntentFilter(string action)
        {
            _action = action;
        }

        internal bool HasAction(string action) => _action == action;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Declares a receiver in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        bool Commit();
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>One named preferences file, kept in memory; edits show only once committed.</summary>
    internal sealed class SharedPreferencesImpl : Java.Lang.Object, ISharedPreferences
    {
        readonly Dictionary<string, object> _values = new();

        public string GetString(string key, string defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? (string)value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            static readonly object s_removed = new();
            readonly SharedPreferencesImpl _owner;
            readonly Dictionary<string, object> _changes = new();

            public Editor(SharedPreferencesImpl owner)
            {
                _owner = owner;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes[key] = (object)value ?? s_removed;
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                _changes[key] = s_removed;
                return this;
            }

            /// <summary>
            /// Committed values stay only in this process's memory and are lost when it ends, and
            /// Commit always returns true, unlike Android, which writes the file to disk and
            /// returns false when that write fails.
            /// </summary>
            public bool Commit()
            {
                lock (_owner._values)
                {
                    foreach (var (key, value) in _changes)
                    {
                        if (value == s_removed)
                            _owner._values.Remove(key);
                        else
                            _owner._values[key] = value;
                    }
                }
                _changes.Clear();
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public class PackageItemInfo : Java.Lang.Object
    {
        readonly string _label;

        internal PackageItemInfo(string label)
        {
            _label = label;
        }

        /// <summary>
        /// The PackageManager argument is ignored and the label given at construction is returned,
        /// whereas Android loads the label from the app's manifest through it.
        /// </summary>
        public string LoadLabel(PackageManager pm) => _label;
    }

    public class ApplicationInfo : PackageItemInfo
    {
        internal ApplicationInfo(string label) : base(label)
        {
        }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public class PreferenceManager : Java.Lang.Object
    {
        /// <summary>The app's default preferences file, named after its package.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
            => Android.App.Application.Platform.GetPreferences(context.PackageName + "_preferences");
    }
}
