// Stand-in for the Android platform (Mono.Android): URIs and the network state. The connectivity
// manager reports the network that a caller sets, as an emulator's network setting does; the
// device starts on a connected Wi-Fi network.
using System;
using Android.Content;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public abstract string Scheme { get; }
        public abstract string Host { get; }

        /// <returns>the parsed URI (an unparsable string gives a URI without scheme and host)</returns>
        public static Uri Parse(string uriString)
        {
            if (uriString == null)
                throw new Java.Lang.IllegalArgumentException("uriString");
            return new StringUri(uriString);
        }

        sealed class StringUri : Uri
        {
            readonly string _text;

            public StringUri(string text)
            {
                _text = text;
            }

            public override string Scheme
            {
                get
                {
                    var colon = _text.IndexOf(':');
                    var slash = _text.IndexOf('/');
                    return colon > 0 && (slash < 0 || colon < slash) ? _text.Substring(0, colon) : null;
                }
            }

            public override string Host
                => System.Uri.TryCreate(_text, UriKind.Absolute, out var parsed) && !string.IsNullOrEmpty(parsed.Host) ? parsed.Host : null;

            public override string ToString() => _text;
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        Ethernet = 9,
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type)
        {
            Type = type;
        }

        public ConnectivityType Type { get; }

        public bool IsConnectedOrConnecting => true;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        readonly Context _context;
        volatile NetworkInfo _active = new(ConnectivityType.Wifi);

        internal ConnectivityManager(Context context)
        {
            _context = context;
        }

        /// <summary>The network in use, or null when there is none.</summary>
        public NetworkInfo ActiveNetworkInfo => _active;

        /// <summary>The emulator's network setting (not an Android API): makes a network of this type
        /// the active one (null: no network) and sends the CONNECTIVITY_CHANGE broadcast.</summary>
        public void SetEmulatedNetwork(ConnectivityType? type)
        {
            _active = type == null ? null : new NetworkInfo(type.Value);
            _context.SendBroadcast(new Intent(ConnectivityAction));
        }
    }
}

namespace Android.Net.Http
{
    using Java.Security.Cert;

    public class SslCertificate : Java.Lang.Object
    {
        public SslCertificate(X509Certificate certificate)
        {
            X509Certificate = certificate;
        }

        public X509Certificate X509Certificate { get; }
    }

    public class SslError : Java.Lang.Object
    {
        public const int SslUntrusted = 3;

        public SslError(int error, SslCertificate certificate, string url)
        {
            Certificate = certificate;
        }

        public SslCertificate Certificate { get; }
    }
}
