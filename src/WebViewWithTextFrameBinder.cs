/*
 * Loads a text frame's HTML into a WebView and loads it again on every Text change, with cookies
 * allowed; empty text keeps the current page.
 */
using Android.Webkit;

namespace SolmeTix
{
    public class WebViewWithTextFrameBinder : BindingController<WebView, ITextFrame>
    {
        protected override void Bind()
        {
			SubscribeOnPropertyChanged(Frame, "Text", OnTextChanged);
			OnTextChanged();
        }

		private void OnTextChanged()
		{
			if (Frame.Text.IsNullOrEmpty())
				return;

			CookieManager.Instance.SetAcceptCookie(true);
			CookieManager.Instance.SetAcceptThirdPartyCookies(View, true);
			View.LoadDataWithBaseURL ("", Frame.Text, "text/html", "UTF-8", null);
		}
    }
}
