/*
 * Checks that a TextFrame, an HTML text frame or a plain string binds to text-showing widgets:
 * TextViews, toolbar titles and menu items. A bound frame pushes its later text changes to every
 * widget, while a string is simply shown.
 */
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;

namespace SolmeTix.Tests;

public class TextTests
{
    [Fact]
    public void TextFramesAndStringsShowOnTextViewsToolbarsAndMenuItems()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            var label = new TextView(activity);
            var toolbar = new Toolbar(activity);
            var item = toolbar.Menu.Add(0, 1, 0, "");
            var plain = new TextView(activity);
            var frame = new TextFrame("Inbox");

            label.BindFrame(frame);
            toolbar.BindFrame(frame);
            FrameBinder.Bind(item, frame);
            plain.BindFrame("Just a string");
            Assert.Equal("Inbox", label.Text);
            Assert.Equal("Inbox", toolbar.Title);
            Assert.Equal("Inbox", item.TitleFormatted.ToString());
            Assert.Equal("Just a string", plain.Text);

            // One change to the frame reaches all three widgets bound to it.
            frame.Text = "Sent";
            Assert.Equal("Sent", label.Text);
            Assert.Equal("Sent", toolbar.Title);
            Assert.Equal("Sent", item.TitleFormatted.ToString());
        });
    }

    [Fact]
    public void AnHtmlTextFrameShowsItsTextWithItsLinksAndTheLinksFoundInIt()
    {
        MainLoop.Run(() =>
        {
            var view = new TextView(new AppCompatActivity());
            var frame = new HtmlFormatedTextFrame("<p>Read <b>the</b> <a href=\"https://docs.example/start\">guide</a> or www.help.example</p>");

            view.BindFrame(frame);

            var text = (ISpanned)view.TextFormatted;
            // The markup is dropped from the shown text; Trim allows for whitespace around the
            // paragraph's text.
            Assert.Equal("Read the guide or www.help.example", text.ToString().Trim());
            // Each URLSpan is paired with the text it covers and sorted by URL, so the comparison
            // does not depend on span order.
            var links = text.GetSpans(0, text.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>()
                .Select(span => (span.URL, text.ToString().Substring(text.GetSpanStart(span), text.GetSpanEnd(span) - text.GetSpanStart(span))))
                .OrderBy(link => link.URL);
            Assert.Equal(new[] { ("http://www.help.example", "www.help.example"), ("https://docs.example/start", "guide") }, links);

            frame.Text = "";
            Assert.Equal("", view.Text);
        });
    }
}
