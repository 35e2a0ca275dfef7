// Stand-in for the Android platform (Mono.Android): a web view that renders nothing. It records what
// it loads, keeps a back/forward history and calls its WebViewClient as each page starts and
// finishes (synchronously, within the load call). There is no script engine in this stand-in:
// EvaluateJavascript calls back with a null value.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;

namespace Android.Webkit
{
    public class WebView : Android.Views.ViewGroup
    {
        readonly List<Page> _history = new();
        int _current = -1;

        sealed record Page(string Url, string Data);

        public WebView(Context context) : base(context)
        {
            Settings = new WebSettings();
        }

        public WebSettings Settings { get; }

        public WebViewClient WebViewClient { get; private set; } = new();

        public string Url => _current >= 0 ? _history[_current].Url : null;

        /// <summary>The document's &lt;title&gt; text when the loaded data has one, else the URL.</summary>
        public string Title
        {
            get
            {
                if (_current < 0)
                    return null;
                var page = _history[_current];
                var match = page.Data == null ? null : Regex.Match(page.Data, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return match != null && match.Success ? System.Net.WebUtility.HtmlDecode(match.Groups[1].Value.Trim()) : page.Url;
            }
        }

        /// <summary>0..99 while a page loads, 100 once it finished.</summary>
        public int Progress { get; private set; } = 100;

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client ?? new WebViewClient();

        public void LoadUrl(string url)
        {
            Push(new Page(url, null));
            Run(_history[_current]);
        }

        /// <summary>Loads the data as the current document; the page's URL is historyUrl, or
        /// "about:blank" when there is none, as Android reports data loads.</summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            var url = string.IsNullOrEmpty(historyUrl) ? "about:blank" : historyUrl;
            Push(new Page(url, data ?? string.Empty));
            Run(_history[_current]);
        }

        public bool CanGoBack() => _current > 0;

        public bool CanGoForward() => _current >= 0 && _current < _history.Count - 1;

        public void GoBack()
        {
            if (!CanGoBack())
                return;
            _current--;
            Run(_history[_current]);
        }

        public void GoForward()
        {
            if (!CanGoForward())
                return;
            _current++;
            Run(_history[_current]);
        }

        public void Reload()
        {
            if (_current >= 0)
                Run(_history[_current]);
        }

        /// <summary>Stops loading (a load here completes within its call, so this only ends one that is
        /// being reported); the page is still reported finished.</summary>
        public void StopLoading() => Progress = 100;

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            resultCallback?.OnReceiveValue(null);
        }

        void Push(Page page)
        {
            _history.RemoveRange(_current + 1, _history.Count - _current - 1);
            _history.Add(page);
            _current = _history.Count - 1;
        }

        void Run(Page page)
        {
            Progress = 10;
            WebViewClient.OnPageStarted(this, page.Url, null);
            Progress = 100;
            WebViewClient.OnPageFinished(this, page.Url);
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings()
        {
        }

        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        /// <summary>Called when a page's certificate is not trusted; the default cancels the load.</summary>
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
            handler.Cancel();
        }
    }

    /// <summary>The answer to an SSL error. Android creates it; this stand-in lets a test create one
    /// as the platform would, and read what was answered.</summary>
    public class SslErrorHandler : Android.OS.Handler
    {
        public SslErrorHandler()
        {
        }

        /// <summary>null until answered; true after Proceed(), false after Cancel(). Not an Android API.</summary>
        public bool? Proceeded { get; private set; }

        public void Proceed() => Proceeded ??= true;

        public void Cancel() => Proceeded ??= false;
    }

    public interface IValueCallback : Android.Runtime.IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public abstract class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new Manager();

        /// <summary>Whether cookies are accepted (recorded).</summary>
        public abstract bool AcceptCookie();

        public abstract void SetAcceptCookie(bool accept);

        public abstract bool AcceptThirdPartyCookies(WebView webview);

        public abstract void SetAcceptThirdPartyCookies(WebView webview, bool accept);

        sealed class Manager : CookieManager
        {
            readonly System.Runtime.CompilerServices.ConditionalWeakTable<WebView, object> _thirdParty = new();
            volatile bool _accept = true;

            public override bool AcceptCookie() => _accept;

            public override void SetAcceptCookie(bool accept) => _accept = accept;

            public override bool AcceptThirdPartyCookies(WebView webview) => _thirdParty.TryGetValue(webview, out var accept) && (bool)accept;

            public override void SetAcceptThirdPartyCookies(WebView webview, bool accept) => _thirdParty.AddOrUpdate(webview, accept);
        }
    }
}
