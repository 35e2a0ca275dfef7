// Stand-in for the Android platform (AndroidX.Core): drawables by id and HTML to spanned text.
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>The app drawable with this id: a BitmapDrawable for a PNG or JPEG file, a drawable
        /// that is not drawn for an XML one.</summary>
        /// <exception cref="Resources.NotFoundException">when there is no such drawable</exception>
        public static Drawable GetDrawable(Context context, int id)
        {
            var entry = ResourceTable.Find("drawable", id);
            using var stream = ResourceTable.Open(entry, out var fileName);
            if (fileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                return new XmlDrawable();
            using var memory = new System.IO.MemoryStream();
            stream.CopyTo(memory);
            var bytes = memory.ToArray();
            var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            return bitmap == null ? throw new Resources.NotFoundException(fileName) : new BitmapDrawable(bitmap);
        }
    }
}

namespace AndroidX.Core.Text
{
    /// <summary>HTML to text: tags dropped, entities decoded, white space collapsed, block elements
    /// and &lt;br&gt; turned into line breaks, and a URLSpan over the text of each &lt;a href&gt;.</summary>
    public sealed class HtmlCompat : Java.Lang.Object
    {
        public const int FromHtmlModeLegacy = 0;
        public const int FromHtmlModeCompact = 63;

        static readonly Regex Token = new(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>|([^<]+|<)", RegexOptions.Singleline);
        static readonly Regex Href = new(@"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
        static readonly Regex Space = new(@"\s+");

        public static ISpanned FromHtml(string source, int flags)
        {
            // Any flags value other than FromHtmlModeLegacy gives single line breaks for every
            // block element here, whereas on Android each flag bit chooses the separator for one
            // kind of element (paragraph, heading, list item, list, div, blockquote).
            var separator = flags == FromHtmlModeLegacy ? "\n\n" : "\n";
            var text = new StringBuilder();
            var links = new System.Collections.Generic.List<(int Start, int End, string Url)>();
            var openLinks = new System.Collections.Generic.Stack<(int Start, string Url)>();
            string skipUntil = null;

            void Break(string lineBreak)
            {
                while (text.Length > 0 && text[^1] == ' ')
                    text.Length--;
                if (text.Length > 0 && !EndsWith(text, lineBreak))
                    text.Append(lineBreak);
            }

            foreach (Match match in Token.Matches(source ?? string.Empty))
            {
                if (match.Groups[2].Success)
                {
                    var closing = match.Groups[1].Value == "/";
                    var tag = match.Groups[2].Value.ToLowerInvariant();
                    if (skipUntil != null)
                    {
                        if (closing && tag == skipUntil)
                            skipUntil = null;
                        continue;
                    }
                    // Only the tags below have an effect here, so tags such as b, i, strong, font
                    // or img add no span, whereas Android's fromHtml styles them.
                    switch (tag)
                    {
                        case "script":
                        case "style":
                        case "title":
                            if (!closing && !match.Groups[3].Value.EndsWith("/"))
                                skipUntil = tag;
                            break;
                        case "br":
                            while (text.Length > 0 && text[^1] == ' ')
                                text.Length--;
                            text.Append('\n');
                            break;
                        case "p": case "div": case "ul": case "ol": case "li": case "blockquote":
                        case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                            Break(tag == "li" ? "\n" : separator);
                            break;
                        case "a":
                            if (!closing)
                            {
                                var href = Href.Match(match.Groups[3].Value);
                                var url = href.Success ? WebUtility.HtmlDecode(href.Groups[1].Success ? href.Groups[1].Value : href.Groups[2].Success ? href.Groups[2].Value : href.Groups[3].Value) : null;
                                openLinks.Push((text.Length, url));
                            }
                            else if (openLinks.Count > 0)
                            {
                                var (start, url) = openLinks.Pop();
                                if (url != null && text.Length > start)
                                    links.Add((start, text.Length, url));
                            }
                            break;
                    }
                }
                else if (match.Groups[4].Success && skipUntil == null)
                {
                    var chunk = Space.Replace(WebUtility.HtmlDecode(match.Value.Replace("&nbsp;", "\u00a0")), " ");
                    if (chunk.StartsWith(' ') && (text.Length == 0 || text[^1] == ' ' || text[^1] == '\n'))
                        chunk = chunk.TrimStart(' ');
                    text.Append(chunk);
                }
            }

            var length = text.Length;
            // Trailing line breaks and spaces are cut here, whereas Android's fromHtml keeps the
            // line breaks that a closing block element leaves at the end of the text.
            while (length > 0 && (text[length - 1] == '\n' || text[length - 1] == ' '))
                length--;
            var spanned = new SpannableString(text.ToString(0, length));
            foreach (var (start, end, url) in links)
                if (start < length)
                    spanned.SetSpan(new URLSpan(url), start, Math.Min(end, length), SpanTypes.ExclusiveExclusive);
            return spanned;
        }

        static bool EndsWith(StringBuilder text, string value)
        {
            if (text.Length < value.Length)
                return false;
            for (var i = 0; i < value.Length; i++)
                if (text[text.Length - value.Length + i] != value[i])
                    return false;
            return true;
        }
    }
}
