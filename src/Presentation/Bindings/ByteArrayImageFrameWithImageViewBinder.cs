using System;
using System.Drawing;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SolmeTix.Extentions;
using SolmeTix.Presentation.Frames;
using SolmeTix.Presentation.Providers;
using SolmeTix.Utils;
using Bitmap = Android.Graphics.Bitmap;

namespace SolmeTix.Presentation.Bindings
{
    /// <summary>
    /// Shows image bytes from the frame, using a cache when the frame provides one and otherwise
    /// decoding off the UI thread.
    /// </summary>
    class ByteArrayImageFrameWithImageViewBinder : CancellableBindingController<ImageView, ByteArrayImageFrame>
    {
        private IImageCacheProvider _cacheProvider;

        protected override void Bind()
        {
            _cacheProvider = Frame.As<IImageCacheProvider>();
            SubscribeOnPropertyChanged(Frame, nameof(ByteArrayImageFrame.Data), OnDataChanged);
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Width), UpdateViewSize);
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Height), UpdateViewSize);
            OnDataChanged();
            UpdateViewSize();
        }

        protected void OnDataChanged()
        {
            var data = Frame.Data;

            if (data == null)
            {
                View.SetImageBitmap(null);
                View.PostInvalidate();
                return;
            }

            var maxHeight = View.MaxHeight;
            var maxWidth = View.MaxWidth;

            if (_cacheProvider != null)
            {
                // A cache hit is applied synchronously with no decode task started.
                if (_cacheProvider.TryRestoreImage(data, maxHeight, maxWidth, out Bitmap image))
                {
                    SetupLayoutParameters(image, maxWidth, maxHeight);
                    View.SetImageBitmap(image);
                    View.PostInvalidate();
                    return;
                }
            }

            // RecreateToken cancels any decode still running for earlier data, so a slower old
            // result cannot replace newer data.
            data.DecodeSampledBitmapAsync(maxHeight, maxWidth)
                .WithCancellation(RecreateToken(), true)
                .OnCompletedOnUI(image =>
                {
                    var view = View;
                    // The view went away before decoding finished; the bitmap is cached so a later
                    // bind can reuse it.
                    if (view == null)
                    {
                        _cacheProvider?.SaveImage(data, maxHeight, maxWidth, image);
                        return;
                    }
                    SetupLayoutParameters(image, maxWidth, maxHeight);
                    view.SetImageBitmap(image);
                    view.PostInvalidate();
                });
        }

        private void SetupLayoutParameters(Bitmap image, int maxWidth, int maxHeight)
        {
            var view = View;

            // A max size of zero means no limit was set, so there is nothing to scale against.
            if (view == null || view.MaxWidth == 0 || view.MaxHeight == 0)
                return;

            // Only low-quality frames whose bitmap is wider than the view's maximum are resized.
            if (!Frame.LowQuality || image.Width <= view.MaxWidth)
                return;

            // Example: max 200x100 and image 400x400 give ratios 0.5 and 0.25; CenterCrop takes
            // 0.5 for 200x200, FitCenter takes 0.25 for 100x100.
            var widthRatio = (float)maxWidth / image.Width;
            var heightRatio = (float)maxHeight / image.Height;

            var scale = 1f;

            var scaleType = view.GetScaleType();

            if (scaleType == ImageView.ScaleType.CenterCrop)
                scale = Math.Max(widthRatio, heightRatio);
            else if (scaleType == ImageView.ScaleType.FitCenter)
                scale = Math.Min(widthRatio, heightRatio);

            // Other scale types keep scale 1, so the layout takes the bitmap's own size.
            view.LayoutParameters.Width = (int)(image.Width * scale);
            view.LayoutParameters.Height = (int)(image.Height * scale);
        }

        private void UpdateViewSize()
        {
            // Both dimensions must be known and positive; otherwise the layout size is left as it
            // is.
            if (Frame.Width != null && Frame.Width.Value > 0 && Frame.Height != null && Frame.Height.Value > 0)
            {
                var size = new SizeF(Frame.Width.Value, Frame.Height.Value);
                var targetSize = new SizeF(View.MaxWidth, View.MaxHeight);

                size = LayoutHelper.ScaleOfType(size, targetSize, ScaleType.AspectFit);

                View.LayoutParameters.Width = (int)size.Width;
                View.LayoutParameters.Height = (int)size.Height;
            }
        }
    }



}
