/*
 * Checks the two-way binding between a WebFrame and a WebView. The frame's Url or Content loads
 * into the view, and pages opened in the view flow back to the frame with loading events, until
 * the view is unbound. Also covers the IWebManager the frame offers for history, reload and
 * script, the SSL error dialog shown by the bound view's client, and TextFrames or strings shown
 * as pages.
 */
using Android.App;
using Android.Content;
using Android.Net.Http;
using Android.Webkit;

namespace SolmeTix.Tests;

public class WebTests
{
    [Fact]
    public void WebFrameAndWebViewFollowEachOther()
    {
        MainLoop.Run(() =>
        {
            var events = new List<string>();
            var frame = new WebFrame { Url = new Uri("https://example.com/a") };
            // Binding loads the frame's Url at once, so both handlers must be attached before
            // BindFrame to see the first page's events.
            frame.LoadingStarted += url => events.Add("start " + url);
            frame.LoadingFinished += url => events.Add("finish " + url);
            var view = new WebView(Application.Context);
            view.BindFrame(frame);
            Assert.Equal("https://example.com/a", view.Url);
            Assert.Equal(new[] { "start https://example.com/a", "finish https://example.com/a" }, events);

            frame.Url = new Uri("https://example.com/b");
            Assert.Equal("https://example.com/b", view.Url);
            // Setting Content loads the markup itself, and the view's title comes from its title
            // element.
            frame.Content = "<title>Page</title>";
            Assert.Equal("Page", view.Title);
            // The finished page's markup is read back by script; the stand-in has no script engine.
            Assert.Null(frame.Content);

            // A page the user opens in the view reaches the frame.
            view.LoadUrl("https://example.com/c");
            Assert.Equal(new Uri("https://example.com/c"), frame.Url);
            Assert.Equal("finish https://example.com/c", events.Last());

            // After unbinding, frame changes no longer reach the view, which keeps showing the
            // last page.
            view.UnbindFrame();
            frame.Url = new Uri("https://example.com/d");
            Assert.Equal("https://example.com/c", view.Url);
        });
    }

    [Fact]
    public void WebManagerDrivesTheView()
    {
        MainLoop.Run(() =>
        {
            var frame = new WebFrame { Content = "<title>One</title>" };
            var view = new WebView(Application.Context);
            view.BindFrame(frame);
            // The manager is taken from the frame and drives the view bound to it.
            var manager = frame.As<IWebManager>();
            Assert.Equal("One", manager.GetPageTitle());
            // The Content page and this Url form two history entries, which GoBack and GoForward
            // then walk.
            frame.Url = new Uri("https://example.com/two");
            Assert.True(manager.CanGoBack());

            manager.GoBack();
            Assert.Equal("One", manager.GetPageTitle());
            Assert.True(manager.CanGoForward());
            manager.GoForward();
            Assert.Equal(new Uri("https://example.com/two"), frame.Url);

            var started = 0;
            frame.LoadingStarted += _ => started++;
            // Reload raises LoadingStarted exactly once.
            manager.Reload();
            Assert.Equal(1, started);
            manager.StopLoading();
            Assert.False(manager.IsLoading());
            // The stand-in has no script engine: the script's result is null.
            var result = manager.EvaluateJavascript("document.title");
            // Only completion is checked, not the value.
            Assert.True(result.IsCompletedSuccessfully);
        });
    }

    [Fact]
    public void SslErrorDialogContinueProceedsAndRemembersCancelCancels()
    {
        MainLoop.Run(() =>
        {
            var view = new WebView(Application.Context);
            view.BindFrame(new WebFrame());
            var client = view.WebViewClient;
            // Dialogs already showing are counted first, so the checks below measure only the
            // dialogs this test opens.
            var open = Dialog.Showing.Count;
            var accepted = new SslError(SslError.SslUntrusted, new SslCertificate(null), "https://a.example");
            var first = new SslErrorHandler();
            var queued = new SslErrorHandler();
            client.OnReceivedSslError(view, first, accepted);
            // A second error that arrives while the dialog is up is queued behind it instead of
            // opening another dialog.
            client.OnReceivedSslError(view, queued, accepted);
            Assert.Equal(open + 1, Dialog.Showing.Count);
            var dialog = (AndroidX.AppCompat.App.AlertDialog)Dialog.Showing.Last();
            dialog.GetButton((int)DialogButtonType.Positive).PerformClick();
            // Continue answers the queued handler too and closes the dialog.
            Assert.Equal((true, true), (first.Proceeded, queued.Proceeded));
            Assert.Equal(open, Dialog.Showing.Count);

            var later = new SslErrorHandler();
            // The same error is now proceeded at once without a dialog, because Continue was
            // remembered.
            client.OnReceivedSslError(view, later, accepted);
            Assert.True(later.Proceeded);
            Assert.Equal(open, Dialog.Showing.Count);

            var refused = new SslErrorHandler();
            client.OnReceivedSslError(view, refused, new SslError(SslError.SslUntrusted, new SslCertificate(null), "https://b.example"));
            dialog = (AndroidX.AppCompat.App.AlertDialog)Dialog.Showing.Last();
            // The Negative button refuses the error.
            dialog.GetButton((int)DialogButtonType.Negative).PerformClick();
            Assert.False(refused.Proceeded);

            // Backing out of the dialog answers as Go back; the next error asks again.
            var other = new SslError(SslError.SslUntrusted, new SslCertificate(null), "https://c.example");
            var dismissed = new SslErrorHandler();
            client.OnReceivedSslError(view, dismissed, other);
            Dialog.Showing.Last().Cancel();
            Assert.False(dismissed.Proceeded);
            client.OnReceivedSslError(view, new SslErrorHandler(), other);
            // The count is back to the baseline plus one, so the cancel closed its dialog and was
            // not kept as a choice.
            Assert.Equal(open + 1, Dialog.Showing.Count);
        });
    }

    [Fact]
    public void TextFrameOrStringShowsAsAPage()
    {
        MainLoop.Run(() =>
        {
            // A TextFrame's text is loaded into the web view as markup and loaded again whenever
            // the text changes.
            var frame = new TextFrame { Text = "<title>First</title>" };
            var textView = new WebView(Application.Context);
            textView.BindFrame(frame);
            Assert.Equal("First", textView.Title);
            frame.Text = "<title>Second</title>";
            Assert.Equal("Second", textView.Title);

            var stringView = new WebView(Application.Context);
            stringView.BindFrame("<title>Plain</title>");
            Assert.Equal("Plain", stringView.Title);
        });
    }
}
