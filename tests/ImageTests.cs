/*
 * Checks how image frames reach an ImageView. URI and base64 frames show their bitmap as soon as
 * they are bound. A byte-array frame is either sampled down to the view's maximum size or handed
 * to an IImagePresenter. Sample sizes bring large images under a requested size. Each test image
 * comes from Png with the width and height asked for.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using SolmeTix.Presenters;

namespace SolmeTix.Tests;

public class ImageTests
{
    /// <summary>The PNG signature and IHDR chunk: all that a size read needs.</summary>
    internal static byte[] Png(int width, int height)
    {
        var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 0, 0, 0, 0, 0 };
        // Reversing the BitConverter bytes stores the width at offset 16, most significant byte
        // first on a little-endian host, as PNG headers do; the height follows at 20.
        BitConverter.GetBytes(width).Reverse().ToArray().CopyTo(bytes, 16);
        BitConverter.GetBytes(height).Reverse().ToArray().CopyTo(bytes, 20);
        return bytes;
    }

    /// <summary>
    /// Null when the view shows nothing or shows a drawable other than a BitmapDrawable.
    /// </summary>
    static Bitmap Shown(ImageView view) => (view.Drawable as BitmapDrawable)?.Bitmap;

    [Fact]
    public void ImageFramesShowTheirImageInAnImageView()
    {
        var file = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllBytes(file, Png(30, 20));
        try
        {
            var uriView = MainLoop.Run(() => new ImageView(Application.Context));
            var base64View = MainLoop.Run(() => new ImageView(Application.Context));
            var bytesView = MainLoop.Run(() => new ImageView(Application.Context) { MaxWidth = 10, MaxHeight = 100 });
            var uriFrame = new UriImageFrame { Uri = new Uri(file).AbsoluteUri };
            var base64Frame = new Base64ImageFrame { Source = Convert.ToBase64String(Png(7, 5)) };
            var bytesFrame = new ByteArrayImageFrame { Data = Png(40, 20) };
            MainLoop.Run(() =>
            {
                uriView.BindFrame(uriFrame);
                base64View.BindFrame(base64Frame);
                bytesView.BindFrame(bytesFrame);
                // These are asserted in the same action as the bind, so these two frames set their
                // bitmaps synchronously.
                Assert.Equal((30, 20), (Shown(uriView).Width, Shown(uriView).Height));
                Assert.Equal((7, 5), (Shown(base64View).Width, Shown(base64View).Height));

                // Changing a frame property updates its bound view at once.
                uriFrame.Uri = null;
                base64Frame.Source = Convert.ToBase64String(Png(3, 2));
                Assert.Null(uriView.Drawable);
                Assert.Equal(3, Shown(base64View).Width);
            });
            // Decoded off the UI thread, sampled by 4 to fit the view's maximum width of 10.
            MainLoop.WaitFor(() => bytesView.Drawable != null);
            MainLoop.Run(() => Assert.Equal((10, 5), (Shown(bytesView).Width, Shown(bytesView).Height)));
        }
        finally
        {
            System.IO.File.Delete(file);
        }
    }

    class Presenter : IImagePresenter
    {
        public readonly List<(byte[] Data, ImageView View, CancellationToken Token)> Calls = new();

        public void Present(byte[] data, ImageView view, CancellationToken token) => Calls.Add((data, view, token));
    }

    [Fact]
    public void ByteArrayFramePresentsThroughItsPresenterAndCancelsEarlierData()
    {
        MainLoop.Run(() =>
        {
            var presenter = new Presenter();
            var frame = new ByteArrayImageFrame { Data = Png(4, 4) };
            frame.WithPresenter(presenter);
            var view = new ImageView(Application.Context);
            // A placeholder bitmap, so that clearing the drawable later can be observed.
            view.SetImageBitmap(Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888));
            view.BindFrame(frame);
            Assert.Same(frame.Data, presenter.Calls.Single().Data);
            Assert.Same(view, presenter.Calls[0].View);

            // Clearing the data cancels the earlier presentation's token and empties the view.
            frame.Data = null;
            Assert.True(presenter.Calls[0].Token.IsCancellationRequested);
            Assert.Null(view.Drawable);
            frame.Data = Png(2, 2);
            Assert.Equal(2, presenter.Calls.Count);
            view.UnbindFrame();
            Assert.True(presenter.Calls[1].Token.IsCancellationRequested);
        });
    }

    [Fact]
    public void SampleSizeIsThePowerOfTwoThatBringsBothHalvesUnderTheRequest()
    {
        int Sample(int width, int height, int reqWidth, int reqHeight)
            => new BitmapFactory.Options { OutWidth = width, OutHeight = height }.CalculateInSampleSize(reqWidth, reqHeight);

        Assert.Equal(1, Sample(100, 100, 100, 100));
        // The halves 1000 and 750 become 500 and 375 at a sample of 2, but 500 is not under 500,
        // so the sample is 4.
        Assert.Equal(4, Sample(2000, 1500, 500, 500));
        // Only the height is too big: its half, 2000, needs a sample of 32 to fall to 62, since 16
        // leaves 125.
        Assert.Equal(32, Sample(100, 4000, 100, 100));
        Assert.Equal(2, Sample(300, 10, 100, 100));

        var sizes = (0, 0);
        // The callback gets the size before sampling. The 40x20 image needs a sample of 4 to bring
        // its halves, 20 and 10, under 10, which gives 10x5.
        var bitmap = Png(40, 20).DecodeSampledBitmap(10, 10, (w, h) => sizes = (w, h));
        Assert.Equal((40, 20), sizes);
        Assert.Equal((10, 5), (bitmap.Width, bitmap.Height));
    }
}
