/*
 * Loads a fixed HTML string into a WebView once, with cookies and third-party cookies allowed; an
 * empty string leaves the view untouched.
 */
using Android.Webkit;

namespace SolmeTix
{
    public class WebViewWithStringBinder : BindingController< WebView, string>
    {
        protected override bool NeedUnbind => false;

        protected override void Bind()
        {
			if (Frame.IsNullOrEmpty())
				return;

			CookieManager.Instance.SetAcceptCookie(true);
			CookieManager.Instance.SetAcceptThirdPartyCookies(View, true);
			View.LoadDataWithBaseURL ("", Frame, "text/html", "UTF-8", null);
        }
    }
}
