/*
 * Binds an IWebFrame to an Android WebView in both directions: frame Url and Content changes load
 * into the view, while page start and finish events write the loaded URL and the page's HTML back
 * to the frame. A nested WebViewClient filters navigation by scheme and handles certificate
 * errors, asking the user once per certificate and applying that answer to errors that arrive
 * while the dialog is open. The binder also implements IWebManager by forwarding to the view and
 * hands itself to the frame through ExtendBy. One flag suppresses property-change handling while
 * the binder itself writes to the frame, so its own updates do not reload the view.
 */
using Android.Webkit;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using AndroidContext = Android.Content.Context;
using AndroidSslCertificate = Android.Net.Http.SslCertificate;
using AndroidSslError = Android.Net.Http.SslError;

namespace SolmeTix
{
public class WebFrameWithWebViewBinder : BindingController<WebView, SolmeTix.IWebFrame>, IWebManager
{
    /// <summary>
    /// Receives navigation, page-load and certificate-error callbacks from the WebView and reports
    /// them to the owning binder's frame.
    /// </summary>
    private class Client : WebViewClient
    {
        private WebFrameWithWebViewBinder _binder;
        /// <summary>
        /// Certificates the user chose to continue with; later errors for an equal certificate
        /// proceed without a dialog.
        /// </summary>
        private HashSet<AndroidSslCertificate>? sslContinue;
        /// <summary>
        /// Certificates whose dialog is open, each with the handlers of further errors that arrived
        /// meanwhile and await the same answer.
        /// </summary>
        private Dictionary<AndroidSslCertificate, List<SslErrorHandler>>? inProgress;

        public Client(WebFrameWithWebViewBinder binder)
        {
            _binder = binder;
        }

        [Obsolete]
        public override bool ShouldOverrideUrlLoading(WebView? view, string? url)
        {
            string? scheme = Android.Net.Uri.Parse(url)?.Scheme;
            bool load = false;

            // Returning false lets the WebView load http and https links itself; returning true
            // for any other scheme stops the WebView from loading it, and nothing here opens it
            // elsewhere.
            if (url != null && (scheme == "http"))
            {
                load = false;
            }
            else if (url != null && (scheme == "https"))
            {
                load = false;
            }
            else
            {
                load = true;
            }
            return load;
        }

        public override void OnPageStarted(WebView? view, string? url, Android.Graphics.Bitmap? favicon)
        {
            // The flag keeps OnPropertyChanged from treating this Url write as a request and
            // calling LoadUrl again.
            _binder._propertyChangedBlocked = true;
            var uri = new Uri(url);
            _binder.Frame.Url = uri;
            _binder._propertyChangedBlocked = false;
            _binder.Frame.PageLoadingStarted(uri);
        }

        public override void OnPageFinished(WebView? view, string? url)
        {
            var uri = new Uri(url);
            // Reads the page markup back into Frame.Content once loading finishes. The script
            // result is a JSON-encoded string, which is decoded to the raw HTML.
            view.EvaluateJavascript(
                "(function() { return ('<html>'+document.getElementsByTagName('html')[0].innerHTML+'</html>'); })();",
                new ValueCallback<Java.Lang.String>(value =>
                {
                    // Blocked so the new Content is not loaded back into the view through
                    // OnPropertyChanged.
                    _binder._propertyChangedBlocked = true;
                    _binder.Frame.Content = value == null ? null : System.Text.Json.JsonSerializer.Deserialize<string>(value.ToString());
                    _binder._propertyChangedBlocked = false;
                    _binder.Frame.PageLoadingFinished(uri);
                }));
        }

        public override void OnReceivedSslError(WebView? view, SslErrorHandler? handler, AndroidSslError? error)
        {
            // Both collections are created together on the first error and compare certificates by
            // their encoded bytes.
            if(sslContinue == null)
            {
                var comparer = new SslCertificateEqualityComparer();
                sslContinue = new HashSet<AndroidSslCertificate>(comparer);
                inProgress = new Dictionary<AndroidSslCertificate, List<SslErrorHandler>>(comparer);
            }
            // A dialog is already open for this certificate, so this handler waits for that
            // dialog's answer.
            if(inProgress.TryGetValue(error.Certificate, out var inProgressCertificateHandlers))
            {
                inProgressCertificateHandlers.Add(handler);
                return;
            }
            if(sslContinue.Contains(error.Certificate))
            {
                handler.Proceed();
                return;
            }
            // Marks the certificate as pending; the list holds only later handlers, while this
            // call's own handler is answered directly by the dialog actions.
            inProgress[error.Certificate] = new List<SslErrorHandler>();

            EventHandler<Android.Content.DialogClickEventArgs> continueAction =  (sender, args) =>
            {
                sslContinue.Add(error.Certificate);
                UpdateInProgressHandlers(error.Certificate, h => h.Proceed());
                handler.Proceed();
            };

            // Going back is not remembered, so the next error for the same certificate asks again.
            EventHandler<Android.Content.DialogClickEventArgs> cancelAction = (sender, args) =>
            {
                UpdateInProgressHandlers(error.Certificate, h => h.Cancel());
                handler.Cancel();
            };

            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(_binder.View.Context);
            builder.SetTitle("Security warning")
                .SetIcon(Android.Resource.Drawable.IcDialogAlert)
                .SetMessage("There are problems with the security certificate for this site.")
                .SetNegativeButton("Go back", cancelAction)
                .SetPositiveButton("Continue", continueAction);

            var dialog = builder.Create();
            // Back or a tap outside the dialog answers as Go back.
            dialog.CancelEvent += (sender, args) => cancelAction(sender, null);
            dialog.Show();
        }

        private void UpdateInProgressHandlers(AndroidSslCertificate certificate, Action<SslErrorHandler> update)
        {
            // Removing the entry after answering lets the next error for the certificate proceed
            // at once, if accepted, or open a new dialog.
            if (!inProgress.TryGetValue(certificate, out var handlers))
                return;
            foreach (var handler in handlers)
            {
                update(handler);
            }
            handlers.Clear();
            inProgress.Remove(certificate);
        }

        /// <summary>
        /// Two different certificate objects are equal only when both DER encodings are readable
        /// and identical; otherwise only the same reference matches. GetHashCode falls back to
        /// identity hashing in that case, keeping it consistent with Equals.
        /// </summary>
        private class SslCertificateEqualityComparer : IEqualityComparer<AndroidSslCertificate>
        {
            public bool Equals(AndroidSslCertificate x, AndroidSslCertificate y)
            {
                if (ReferenceEquals(x, y))
                    return true;
                if (x == null || y == null)
                    return false;
                var xEncoded = GetEncoded(x);
                var yEncoded = GetEncoded(y);
                if (xEncoded == null || yEncoded == null)
                    return false;
                return xEncoded.AsSpan().SequenceEqual(yEncoded);
            }

            public int GetHashCode(AndroidSslCertificate obj)
            {
                var encoded = GetEncoded(obj);
                if (encoded == null)
                    return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
                var hash = new HashCode();
                hash.AddBytes(encoded);
                return hash.ToHashCode();
            }

            private static byte[]? GetEncoded(AndroidSslCertificate certificate)
            {
                // The X509Certificate property is read only on Android API level 29 or later;
                // below that every certificate counts as distinct unless it is the same object.
                if (!OperatingSystem.IsAndroidVersionAtLeast(29))
                    return null;
                try
                {
                    return certificate.X509Certificate?.GetEncoded();
                }
                catch (Java.Security.Cert.CertificateEncodingException)
                {
                    return null;
                }
            }
        }
    }
        
    /// <summary>
    /// Adapts a .NET delegate to the Java IValueCallback interface; a value that is not a T throws
    /// an InvalidCastException.
    /// </summary>
    private class ValueCallback<T> : Java.Lang.Object, IValueCallback where T : Java.Lang.Object
    {
        private readonly Action<T> _handler;

        public ValueCallback(Action<T> handler)
        {
            _handler = handler;
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
            _handler((T)value);
        }
    }

    /// <summary>
    /// Set while the binder writes values it got from the WebView into the frame, so
    /// OnPropertyChanged ignores those writes.
    /// </summary>
    private bool _propertyChangedBlocked = false;

    protected override void Bind()
    {
        CookieManager.Instance.SetAcceptCookie(true);
        CookieManager.Instance.SetAcceptThirdPartyCookies(View, true);
        Frame.ExtendBy<IWebManager>(this);
        Frame.PropertyChanged += OnPropertyChanged;
        Client client = new(this);
        // JavaScript is needed by the page-finished script and by IWebManager.EvaluateJavascript;
        // the client is set before UpdateView so the first load already reports back to the frame.
        View.Settings.JavaScriptEnabled = true;
        View.SetWebViewClient(client);
        UpdateView();
    }

    protected override void Unbind()
    {
        Frame.PropertyChanged -= OnPropertyChanged;
        base.Unbind();
    }

    private void UpdateView()
    {
        // Content wins over Url: when both are set, the HTML is shown and Url serves only as the
        // history entry.
        if (Frame.Content != null)
        {
            View.LoadDataWithBaseURL("", Frame.Content, "text/html", "UTF-8", Frame.Url?.ToString());
        }
        else if (Frame.Url != null)
        {
            View.LoadUrl(Frame.Url.ToString());
        }
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (_propertyChangedBlocked)
        {
            return;
        }
        switch (e.PropertyName)
        {
            case nameof(Frame.Content):
                // Clearing either property loads an empty page rather than leaving the old one
                // shown.
                if (Frame.Content == null)
                {
                    View.LoadDataWithBaseURL("", "", "text/html", "UTF-8", null);
                }
                else
                {
                    View.LoadDataWithBaseURL("", Frame.Content, "text/html", "UTF-8", null);
                }
                break;
            case nameof(Frame.Url):
                if (Frame.Url == null)
                {
                    View.LoadDataWithBaseURL("", "", "text/html", "UTF-8", null);
                }
                else
                {
                    View.LoadUrl(Frame.Url.ToString());
                }
                break;
        }
    }

    bool IWebManager.CanGoBack()
    {
        return View.CanGoBack();
    }

    bool IWebManager.CanGoForward()
    {
        return View.CanGoForward();
    }

    Task<string?> IWebManager.EvaluateJavascript(string javascript)
    {
        var tcs = new TaskCompletionSource<string?>();
        View.EvaluateJavascript(
            javascript,
            new ValueCallback<Java.Lang.String>((value) =>
            {
                // Completes with the result string as the WebView gives it, still JSON-encoded, or
                // null when there is none.
                tcs.SetResult(value?.ToString());
            })
        );
        return tcs.Task;
    }

    string? IWebManager.GetPageTitle()
    {
        return View.Title;
    }

    void IWebManager.GoBack()
    {
        View.GoBack();
    }

    void IWebManager.GoForward()
    {
        View.GoForward();
    }

    bool IWebManager.IsLoading()
    {
        // Progress runs from 0 to 100, so any value below 100 counts as still loading.
        return View.Progress < 100;
    }

    void IWebManager.Reload()
    {
        View.Reload();
    }

    void IWebManager.StopLoading()
    {
        View.StopLoading();
    }
}
}
