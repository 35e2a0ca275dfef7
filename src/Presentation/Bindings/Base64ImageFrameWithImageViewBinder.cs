/*
 * Renders the base64 text in the frame's Source as a bitmap in the image view, once at bind time
 * and again on each Source change.
 */
using Android.Graphics;

namespace SolmeTix
{
    public class Base64ImageFrameWithImageViewBinder
        : BindingController<global::Android.Widget.ImageView, IBase64ImageFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Source), UpdateImage);
            UpdateImage();
        }

        private void UpdateImage()
        {
            var base64 = Frame.Source;
            // A null Source, or bytes BitmapFactory cannot decode, leaves the previously shown
            // image in place.
            if (base64 == null) 
            {
                return; 
            }
            var decodedBytes = global::Android.Util.Base64.Decode(base64, global::Android.Util.Base64Flags.Default);
            // Decodes at the stored pixel size, without dithering, as 32-bit ARGB.
            var options = new BitmapFactory.Options()
            {
                InScaled = false,
                InDither = false,
                InPreferredConfig = Bitmap.Config.Argb8888
            };
            var bitmap = BitmapFactory.DecodeByteArray(decodedBytes, 0, decodedBytes.Length, options);
            if (bitmap != null)
            {
                View.SetImageBitmap(bitmap);
            }
        }
    }
}
