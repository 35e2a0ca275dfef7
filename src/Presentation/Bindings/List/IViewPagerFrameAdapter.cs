/*
 * Contract for a pager adapter that can rebuild its fragments and signal data changes.
 */
using Android.Views;
using Java.Util;
using Java.Lang;
namespace SolmeTix.Presentation.Bindings.List
{
    public interface IViewPagerFrameAdapter
    {
        void RebuildFragments();
        void NotifyDataSetChanged();
    }
}
