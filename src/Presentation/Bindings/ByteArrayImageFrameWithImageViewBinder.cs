using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SolmeTix.Presenters;
using Bitmap = Android.Graphics.Bitmap;

namespace SolmeTix
{
    /// <summary>
    /// Shows image bytes from the frame, through the frame's image presenter when it provides one
    /// and otherwise decoding off the UI thread, sampled down to the view's maximum size.
    /// </summary>
    class ByteArrayImageFrameWithImageViewBinder : CancellableBindingController<ImageView, IByteArrayImageFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(IByteArrayImageFrame.Data), OnDataChanged);
            OnDataChanged();
        }

        protected void OnDataChanged()
        {
            var data = Frame.Data;

            // RecreateToken cancels any presentation or decode still running for earlier data, so
            // a slower old result cannot replace newer data.
            var token = RecreateToken();

            if (data == null)
            {
                View.SetImageBitmap(null);
                View.PostInvalidate();
                return;
            }

            var presenter = Frame.As<IImagePresenter>();
            if (presenter != null)
            {
                presenter.Present(data, View, token);
                return;
            }

            data.DecodeSampledBitmapAsync(View.MaxWidth, View.MaxHeight)
                .ContinueWith(task => RunOnUIThread(() =>
                {
                    var view = View;
                    // The view went away, or newer data arrived, before decoding finished.
                    if (view == null || token.IsCancellationRequested)
                    {
                        return;
                    }
                    view.SetImageBitmap(task.Result);
                    view.PostInvalidate();
                }), TaskContinuationOptions.OnlyOnRanToCompletion);
        }
    }



}
