/*
 * Shows the frame's HTML text in a TextView with tappable links, and renders it again whenever the
 * frame's DisplayText changes. Bind renders the text once and then subscribes to changes, and
 * Unbind removes that subscription. LinkifyHtml turns the HTML into a spannable that keeps anchor
 * links, while Linkify adds links for plain URLs, email addresses and phone numbers.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text.Util;
using Android.Widget;
using AndroidX.Core.Text;
using Java.Lang;

namespace SolmeTix.Presentation.Bindings
{
    public class HtmlFormatedTextFrameWithTextViewBinder : BindingController<TextView, HtmlFormatedTextFrame>
    {
        protected override void Bind()
        {
            UpdateText();

            View.Clickable = true;
            // Without this movement method, link spans are drawn but tapping them does nothing.
            View.MovementMethod = LinkMovementMethod.Instance;

            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Frame.DisplayText))
            {
                UpdateText();
            }
        }

        private void UpdateText()
        {
            if (!Frame.DisplayText.IsNullOrEmpty())
            {
                View.TextFormatted = LinkifyHtml(Frame.DisplayText, MatchOptions.All);
            }
            else
            {
                View.Text = "";
            }
        }

        public ISpannable LinkifyHtml(string html, MatchOptions linkifyMask)
        {
            var text = HtmlCompat.FromHtml(html, HtmlCompat.FromHtmlModeCompact);

            // The anchor-tag links are captured here because Linkify.AddLinks removes existing
            // URLSpans from the text it processes.
            var urls = text.GetSpans(0, text.Length(), Class.FromType(typeof(URLSpan)));
            var spannable = new SpannableString(text);

            Linkify.AddLinks(spannable, linkifyMask);

            // Put each captured anchor link back at its original offsets.
            foreach (var url in urls)
            {
                var end = text.GetSpanEnd(url);
                var start = text.GetSpanStart(url);

                spannable.SetSpan(url, start, end, 0);
            }

            return spannable;
        }
    }
}
