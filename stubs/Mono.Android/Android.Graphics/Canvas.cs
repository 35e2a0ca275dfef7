// Stand-in for the Android platform (Mono.Android): a canvas that paints a bitmap's pixels with
// solid colours (no anti-aliasing), with translation for drawing child views.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap _bitmap;
        readonly Stack<(float X, float Y)> _saved = new();
        float _dx;
        float _dy;

        public Canvas(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        public int Width => _bitmap.Width;

        public int Height => _bitmap.Height;

        public int Save()
        {
            _saved.Push((_dx, _dy));
            return _saved.Count;
        }

        public void Restore()
        {
            if (_saved.Count == 0)
                throw new Java.Lang.IllegalStateException("Underflow in restore - more restores than saves");
            (_dx, _dy) = _saved.Pop();
        }

        public void Translate(float dx, float dy)
        {
            _dx += dx;
            _dy += dy;
        }

        /// <summary>Fills the pixels of the rectangle (left and top included, right and bottom not).</summary>
        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
            => Fill(left, top, right, bottom, paint.Color);

        /// <summary>Draws a line StrokeWidth wide (at least one pixel).</summary>
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            var half = Math.Max(paint.StrokeWidth, 1) / 2;
            var steps = (int)Math.Ceiling(Math.Max(Math.Abs(stopX - startX), Math.Abs(stopY - startY)));
            for (var i = 0; i <= steps; i++)
            {
                var t = steps == 0 ? 0 : (float)i / steps;
                var x = startX + (stopX - startX) * t;
                var y = startY + (stopY - startY) * t;
                // Each step is a square of the stroke width centred on the line, so the line
                // reaches half a width past both ends, like Android's square cap rather than its
                // default butt cap.
                Fill(x - half, y - half, x + half, y + half, paint.Color);
            }
        }

        void Fill(float left, float top, float right, float bottom, Color color)
        {
            // Halves round up, as Skia rounds (a one-pixel line at x covers pixel x).
            var x0 = Math.Max(0, (int)Math.Floor(left + _dx + 0.5f));
            var y0 = Math.Max(0, (int)Math.Floor(top + _dy + 0.5f));
            var x1 = Math.Min(_bitmap.Width, (int)Math.Floor(right + _dx + 0.5f));
            var y1 = Math.Min(_bitmap.Height, (int)Math.Floor(bottom + _dy + 0.5f));
            var argb = color.ToArgb();
            for (var y = y0; y < y1; y++)
                for (var x = x0; x < x1; x++)
                    _bitmap.SetPixel(x, y, argb);
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; } = new(0, 0, 0, 255);

        public float StrokeWidth { get; set; }
    }

    /// <summary>An ARGB colour.</summary>
    public readonly struct Color : IEquatable<Color>
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            _argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte B => (byte)_argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new((byte)red, (byte)green, (byte)blue, (byte)alpha);

        public static Color Rgb(int red, int green, int blue) => Argb(255, red, green, blue);

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;

        public static explicit operator Color(int argb) => new(argb);

        public bool Equals(Color other) => other._argb == _argb;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => _argb;

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        public override string ToString() => "#" + _argb.ToString("X8");
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }

    /// <summary>A drawable defined in XML (a shape, a selector ...); this stand-in does not draw it.</summary>
    internal sealed class XmlDrawable : Drawable
    {
    }
}
