// Stand-in for the Android platform (Mono.Android): text with spans, input filters and input types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;

namespace Android.Text
{
    /// <summary>Raised after a text changed (chars start..start+after replaced before old chars):
    /// Text is the whole new text, its ToString() gives it.</summary>
    public class TextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// This stub drops start, before and after and keeps only the text, while Mono.Android's
        /// TextChangedEventArgs also exposes them as Start, BeforeCount and AfterCount.
        /// </summary>
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
        }

        public IEnumerable<char> Text { get; }
    }

    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        TextVariationEmailAddress = 0x20,
        TextVariationPassword = 0x80,
        NumberFlagDecimal = 0x2000,
        TextFlagMultiLine = 0x20000,
    }

    public interface IInputFilter : Android.Runtime.IJavaObject
    {
        /// <summary>Called when source[start..end] is to replace dest[dstart..dend].</summary>
        /// <returns>the text to use instead, or null to accept the source as it is</returns>
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Keeps the text at most Max chars long.</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0)
                return new Java.Lang.String(string.Empty);
            if (keep >= end - start)
                return null;
            keep += start;
            if (char.IsHighSurrogate(source.CharAt(keep - 1)))
            {
                keep--;
                if (keep == start)
                    return new Java.Lang.String(string.Empty);
            }
            return source.SubSequenceFormatted(start, keep);
        }
    }

    public interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    [Flags]
    public enum SpanTypes
    {
        ExclusiveExclusive = 0x21,
    }

    /// <summary>Text whose chars are fixed and whose spans can change.</summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string _text;
        readonly List<(Java.Lang.Object What, int Start, int End)> _spans = new();

        /// <summary>Copies the text and, when it is spanned, its spans.</summary>
        public SpannableString(ICharSequence source)
        {
            _text = source.ToString();
            if (source is ISpanned spanned)
                foreach (var span in spanned.GetSpans(0, spanned.Length(), Class.FromType(typeof(Java.Lang.Object))))
                    _spans.Add((span, spanned.GetSpanStart(span), spanned.GetSpanEnd(span)));
        }

        internal SpannableString(string text)
        {
            _text = text;
        }

        public char CharAt(int index) => _text[index];

        public int Length() => _text.Length;

        public ICharSequence SubSequenceFormatted(int start, int end)
        {
            var sub = new SpannableString(_text.Substring(start, end - start));
            foreach (var (what, s, e) in _spans)
                if (s < end && e > start)
                    sub._spans.Add((what, System.Math.Max(s, start) - start, System.Math.Min(e, end) - start));
            return sub;
        }

        /// <summary>
        /// This stub does not store the flags argument, while Android keeps each span's flags and
        /// returns them from GetSpanFlags.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end)
                throw new IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + _text.Length);
            RemoveSpan(what);
            _spans.Add((what, start, end));
        }

        public void RemoveSpan(Java.Lang.Object what) => _spans.RemoveAll(s => s.What == what);

        /// <returns>the spans of that type that touch start..end, in the order they were set</returns>
        public Java.Lang.Object[] GetSpans(int start, int end, Class type)
            => _spans.Where(s => type.Type.IsInstanceOfType(s.What) && s.Start <= end && s.End >= start).Select(s => s.What).ToArray();

        public int GetSpanStart(Java.Lang.Object tag) => _spans.Where(s => s.What == tag).Select(s => s.Start).DefaultIfEmpty(-1).First();

        public int GetSpanEnd(Java.Lang.Object tag) => _spans.Where(s => s.What == tag).Select(s => s.End).DefaultIfEmpty(-1).First();

        public override string ToString() => _text;

        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Android.Text.Style
{
    /// <summary>A link over a range of text.</summary>
    public class URLSpan : Java.Lang.Object
    {
        public URLSpan(string url)
        {
            URL = url;
        }

        public string URL { get; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    /// <summary>Lets a user follow the links of a text view.</summary>
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        LinkMovementMethod()
        {
        }

        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Format
{
    public class DateFormat : Java.Lang.Object
    {
        /// <summary>This stand-in device uses the 24-hour clock.</summary>
        public static bool Is24HourFormat(Android.Content.Context context) => true;
    }
}

namespace Android.Text.Util
{
    using System.Text.RegularExpressions;
    using Android.Text.Style;

    [Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        /// <summary>
        /// In this stub All covers only web URLs and e-mail addresses, while on Android All also
        /// takes in phone numbers and map addresses.
        /// </summary>
        All = WebUrls | EmailAddresses,
    }

    /// <summary>Finds web URLs (http://, https://, www.) and e-mail addresses in text and links them.</summary>
    public class Linkify : Java.Lang.Object
    {
        static readonly Regex WebUrl = new(@"\b(?:(?:https?://)|(?:www\.))[^\s<>""]+", RegexOptions.IgnoreCase);
        static readonly Regex Email = new(@"\b[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}\b");
        static readonly char[] TrailingPunctuation = { '.', ',', ';', ':', '!', '?', ')', '\'', '"' };

        /// <summary>Drops the text's URLSpans, then adds one over each link found.</summary>
        /// <returns>true if a link was added</returns>
        public static bool AddLinks(ISpannable text, MatchOptions mask)
        {
            if (mask == 0)
                return false;
            foreach (var old in text.GetSpans(0, text.Length(), Java.Lang.Class.FromType(typeof(URLSpan))))
                text.RemoveSpan(old);

            var value = text.ToString();
            var links = new List<(int Start, int End, string Url)>();
            if ((mask & MatchOptions.WebUrls) != 0)
            {
                foreach (Match match in WebUrl.Matches(value))
                {
                    var url = match.Value.TrimEnd(TrailingPunctuation);
                    var full = url.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + url : url;
                    links.Add((match.Index, match.Index + url.Length, full));
                }
            }
            if ((mask & MatchOptions.EmailAddresses) != 0)
                foreach (Match match in Email.Matches(value))
                    links.Add((match.Index, match.Index + match.Length, "mailto:" + match.Value));

            var kept = new List<(int Start, int End, string Url)>();
            foreach (var link in links.OrderBy(l => l.Start).ThenByDescending(l => l.End - l.Start))
                if (kept.Count == 0 || link.Start >= kept[^1].End)
                    kept.Add(link);

            foreach (var link in kept)
                text.SetSpan(new URLSpan(link.Url), link.Start, link.End, SpanTypes.ExclusiveExclusive);
            return kept.Count > 0;
        }
    }
}
