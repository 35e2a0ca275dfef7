/*
 * Fluent extension that hands a spinner adapter to a SelectorFrame through ExtendBy and returns
 * the same frame, so configuration calls can be chained.
 */
using System.ComponentModel;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using SolmeTix;

namespace SolmeTix.Presentation.Bindings.Selector
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class SelectorFrameBindingExtentionMethod
    {
        public static SelectorFrame<T> WithAdapter<T>(this SelectorFrame<T> self, global::Android.Widget.ISpinnerAdapter adapter) where T : class
        {
            self.ExtendBy(adapter);
            return self;
        }

    }
}
