// Stand-in for the Android platform (Mono.Android): bitmaps of ARGB pixels and the decoder.
// BitmapFactory reads the real width and height from PNG (IHDR) and JPEG (SOFn) data; it does not
// decode the pixels, so a decoded bitmap is transparent. With InSampleSize n > 1 the size is
// width / n by height / n, rounded down (at least 1), as Android's power-of-two sampling gives.
using System;
using System.Threading.Tasks;
using Android.Content.Res;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly int[] _pixels;

        Bitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            Width = width;
            Height = height;
            _pixels = new int[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// The config is ignored: every bitmap here stores 32-bit ARGB ints, whereas Android lays
        /// out the pixels as the config says.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new(width, height, config);

        /// <returns>the ARGB colour of the pixel</returns>
        public int GetPixel(int x, int y)
        {
            CheckPixel(x, y);
            return _pixels[y * Width + x];
        }

        public void SetPixel(int x, int y, int color)
        {
            CheckPixel(x, y);
            _pixels[y * Width + x] = color;
        }

        void CheckPixel(int x, int y)
        {
            if (x < 0 || x >= Width)
                throw new Java.Lang.IllegalArgumentException("x must be < bitmap.width()");
            if (y < 0 || y >= Height)
                throw new Java.Lang.IllegalArgumentException("y must be < bitmap.height()");
        }

        public sealed class Config : Java.Lang.Object
        {
            readonly string _name;

            Config(string name)
            {
                _name = name;
            }

            public static Config Argb8888 { get; } = new("ARGB_8888");

            public override string ToString() => _name;
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        /// <returns>the bitmap, or null when the data is not an image (or only the bounds were asked for)</returns>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (data == null || offset < 0 || length < 0 || offset + length > data.Length)
                throw new Java.Lang.IndexOutOfBoundsException("offset/length out of range");
            return Decode(new ReadOnlySpan<byte>(data, offset, length), opts);
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length)
            => Task.Run(() => DecodeByteArray(data, offset, length));

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts)
            => Task.Run(() => DecodeByteArray(data, offset, length, opts));

        /// <summary>Decodes an app drawable (an embedded "drawable/&lt;name&gt;.png" or ".jpg").</summary>
        /// <returns>the bitmap, or null when the resource is missing or is not a bitmap</returns>
        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            byte[] bytes;
            try
            {
                // The Resources argument is unused and the bitmap is not scaled for screen
                // density, unlike Android, which with InScaled set (the default) scales a drawable
                // from its folder's density to the device's.
                var entry = ResourceTable.Find("drawable", id);
                using var stream = ResourceTable.Open(entry, out _);
                using var memory = new System.IO.MemoryStream();
                stream.CopyTo(memory);
                bytes = memory.ToArray();
            }
            catch (Resources.NotFoundException)
            {
                return null;
            }
            return Decode(bytes, opts);
        }

        static Bitmap Decode(ReadOnlySpan<byte> data, Options opts)
        {
            if (!ImageHeader.TryReadSize(data, out var width, out var height))
            {
                if (opts != null)
                {
                    opts.OutWidth = -1;
                    opts.OutHeight = -1;
                }
                return null;
            }

            // A sample size that is not a power of two is used as it stands, so n = 3 turns a
            // width of 300 into 100, whereas Android rounds n down to 2 and gives 150.
            var sample = opts == null || opts.InSampleSize <= 1 ? 1 : opts.InSampleSize;
            var outWidth = Math.Max(1, width / sample);
            var outHeight = Math.Max(1, height / sample);
            if (opts != null)
            {
                opts.OutWidth = outWidth;
                opts.OutHeight = outHeight;
                if (opts.InJustDecodeBounds)
                    return null;
            }
            return Bitmap.CreateBitmap(outWidth, outHeight, opts?.InPreferredConfig ?? Bitmap.Config.Argb8888);
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public bool InScaled { get; set; } = true;
            public bool InDither { get; set; }
            public Bitmap.Config InPreferredConfig { get; set; } = Bitmap.Config.Argb8888;
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }
    }

    /// <summary>Reads the size of PNG and JPEG data.</summary>
    internal static class ImageHeader
    {
        static ReadOnlySpan<byte> PngSignature => new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        public static bool TryReadSize(ReadOnlySpan<byte> data, out int width, out int height)
        {
            width = height = 0;
            if (data.Length >= 24 && data.Slice(0, 8).SequenceEqual(PngSignature)
                && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
            {
                width = ReadInt32(data.Slice(16));
                height = ReadInt32(data.Slice(20));
                return width > 0 && height > 0;
            }

            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
                return TryReadJpegSize(data, out width, out height);
            return false;
        }

        static bool TryReadJpegSize(ReadOnlySpan<byte> data, out int width, out int height)
        {
            width = height = 0;
            var i = 2;
            while (i + 4 <= data.Length)
            {
                if (data[i] != 0xFF)
                    return false;
                var marker = data[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA)
                    return false;
                var length = (data[i + 2] << 8) | data[i + 3];
                // SOF0..SOF15, except DHT (C4), JPG (C8) and DAC (CC)
                var isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (isFrame)
                {
                    if (i + 9 > data.Length)
                        return false;
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + length;
            }
            return false;
        }

        static int ReadInt32(ReadOnlySpan<byte> b) => (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
    }
}
