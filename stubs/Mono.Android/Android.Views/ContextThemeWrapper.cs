// Stand-in for the Android platform (Mono.Android): a context with its own theme.
using Android.Content;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
        {
            ThemeResId = themeResId;
        }

        /// <summary>The theme this context was made with (0: the base's theme).</summary>
        public int ThemeResId { get; }
    }
}
