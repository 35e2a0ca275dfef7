/*
 * Defines frames that carry an image as a URI string, a base64 string or a byte array, and a frame
 * for a web page given by URL or content, with a manager interface for driving the page. Each
 * interface exposes its data read-only, while the concrete classes add setters that store into a
 * private field through the base Frame's Set. WebFrame turns calls to PageLoadingStarted and
 * PageLoadingFinished into its LoadingStarted and LoadingFinished events, so whatever drives the
 * page reports progress by calling these two methods.
 */
namespace SolmeTix
{
    public interface IUriImageFrame : IFrame
    {
        string Uri { get; }
    }

    public interface IBase64ImageFrame : IFrame
    {
        string Source { get; }
    }

    public interface IByteArrayImageFrame : IFrame
    {
        byte[] Data { get; }
    }

    public class UriImageFrame : Frame, IUriImageFrame
    {
        string _uri;

        public string Uri
        {
            get => _uri;
            set => Set(ref _uri, value);
        }
    }

    public class Base64ImageFrame : Frame, IBase64ImageFrame
    {
        string _source;

        public string Source
        {
            get => _source;
            set => Set(ref _source, value);
        }
    }

    public class ByteArrayImageFrame : Frame, IByteArrayImageFrame
    {
        byte[] _data;

        public byte[] Data
        {
            get => _data;
            set => Set(ref _data, value);
        }
    }

    public interface IWebFrame : IFrame
    {
        Uri Url { get; set; }
        string Content { get; set; }
        void PageLoadingStarted(Uri url);
        void PageLoadingFinished(Uri url);
    }

    /// <summary>
    /// A page given by its URL or its content; the binder adds an IWebManager to it.
    /// </summary>
    public class WebFrame : Frame, IWebFrame
    {
        Uri _url;
        string _content;

        public event Action<Uri> LoadingStarted;

        public event Action<Uri> LoadingFinished;

        public Uri Url
        {
            get => _url;
            set => Set(ref _url, value);
        }

        public string Content
        {
            get => _content;
            set => Set(ref _content, value);
        }

        /// <summary>
        /// The ?. invoke makes both calls do nothing when no handler is subscribed; handlers run
        /// synchronously on the caller's thread.
        /// </summary>
        public void PageLoadingStarted(Uri url) => LoadingStarted?.Invoke(url);

        public void PageLoadingFinished(Uri url) => LoadingFinished?.Invoke(url);
    }

    public interface IWebManager
    {
        bool CanGoBack();
        bool CanGoForward();
        Task<string?> EvaluateJavascript(string javascript);
        string? GetPageTitle();
        void GoBack();
        void GoForward();
        bool IsLoading();
        void Reload();
        void StopLoading();
    }
}
