using System.Threading;
using Android.Widget;
namespace SolmeTix.Presenters
{
    /// <summary>
    /// Shows image bytes in an image view; the token can end presentation early.
    /// </summary>
    public interface IImagePresenter
    {
        void Present(byte[] data, ImageView view, CancellationToken token);
    }
}
