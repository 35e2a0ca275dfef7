// Stand-in for the Android platform (Mono.Android): an image view. SetImageURI loads file: URIs
// (PNG or JPEG, through BitmapFactory); other URIs cannot be opened here and leave no image, as
// Android does for a URI it cannot open. The shown image is read through Drawable.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        Android.Net.Uri _uri;

        public ImageView(Context context) : base(context)
        {
        }

        public Drawable Drawable { get; private set; }

        public int MaxWidth { get; set; } = int.MaxValue;

        public int MaxHeight { get; set; } = int.MaxValue;

        public void SetImageBitmap(Bitmap bm)
        {
            _uri = null;
            Drawable = bm == null ? null : new BitmapDrawable(bm);
        }

        public void SetImageURI(Android.Net.Uri uri)
        {
            if (uri != null && _uri != null && uri.ToString() == _uri.ToString())
                return;
            _uri = uri;
            Drawable = uri == null ? null : Load(uri);
        }

        static Drawable Load(Android.Net.Uri uri)
        {
            if (uri.Scheme != "file" || !System.Uri.TryCreate(uri.ToString(), UriKind.Absolute, out var parsed))
                return null;
            try
            {
                var bytes = System.IO.File.ReadAllBytes(parsed.LocalPath);
                var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                return bitmap == null ? null : new BitmapDrawable(bitmap);
            }
            catch (System.IO.IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
