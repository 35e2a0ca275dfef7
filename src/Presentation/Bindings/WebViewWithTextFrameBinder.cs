/*
 * Loads HTML into a WebView, either from a text frame, reloading on every Text change, or from a
 * string frame loaded once at bind time.
 */
using Android.Webkit;
using System.Abstractions;
using static System.ObjectExtentionMethods;
using static System.StringExtentionMethods;

namespace SolmeTix.Presentation.Bindings
{
    public class WebViewWithTextFrameBinder
        : BindingController<WebView, ITextFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Text), OnTextChanged);
            OnTextChanged();
        }

        private void OnTextChanged()
        {
            // Null or empty text keeps whatever page is already loaded rather than clearing it.
            if (Frame.Text.IsNullOrEmpty())
            {
                return;
            }
            var html = Frame.Text;
            // Loaded as UTF-8 HTML with an empty base URL and no history URL.
            View.LoadDataWithBaseURL("", html, "text/html", "UTF-8", null);
        }


    }

    public class WebViewWithStringBinder
     : BindingController<WebView, string>
    {
        /// <summary>
        /// Bind subscribes to nothing, and this override reports no unbind need.
        /// </summary>
        protected override bool NeedUnbind => false; 

        protected override void Bind()
        {
            if (Frame.IsNullOrEmpty())
            {
                return;
            }
            View.LoadDataWithBaseURL("", Frame, "text/html", "UTF-8", null);
        }
    }


}
