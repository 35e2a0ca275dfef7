/*
 * Checks custom widgets against real Android views. A LinearLayout keeps no saved instance state,
 * and a ViewPager holds on to a horizontal swipe against a scrolling parent. A sliding tab
 * layout's strip follows a pager and draws a blended selection indicator and dividers.
 */
using Android.App;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace SolmeTix.Tests;

public class WidgetTests
{
    /// <summary>
    /// Adapter whose page count and titles come from the given strings.
    /// </summary>
    class Pages : PagerAdapter
    {
        readonly string[] _titles;

        public Pages(params string[] titles) => _titles = titles;

        public override int Count => _titles.Length;

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) => new Java.Lang.String(_titles[position]);
    }

    /// <summary>A scrolling container: it takes over any gesture that moves.</summary>
    class Scroller : FrameLayout
    {
        public Scroller() : base(Application.Context)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev) => ev.Action == MotionEventActions.Move;
    }

    [Fact]
    public void LinearLayoutWithoutInstanceSavingKeepsItsChildrenAsTheyAre()
    {
        MainLoop.Run(() =>
        {
            var layout = new LinearLayoutWithoutInstanceSaving(Application.Context) { Id = 1 };
            var box = new CheckBox(Application.Context) { Id = 2, Checked = true };
            layout.AddView(box);
            var saved = new SparseArray();
            layout.SaveHierarchyState(saved);
            // The box is changed after saving, so a restore that applied the saved state would
            // check it again.
            box.Checked = false;
            layout.RestoreHierarchyState(saved);
            // The same child instance remains and stays unchecked, so restoring leaves the
            // children alone.
            Assert.Same(box, Assert.IsType<CheckBox>(layout.GetChildAt(0)));
            Assert.Equal(1, layout.ChildCount);
            Assert.False(box.Checked);
        });
    }

    [Fact]
    public void CustomViewPagerKeepsASwipeFromItsScrollingParent()
    {
        MainLoop.Run(() =>
        {
            var parent = new Scroller();
            var pager = new CustomViewPager(Application.Context) { Adapter = new Pages("a", "b") };
            parent.AddView(pager);
            parent.Layout(0, 0, 100, 100);
            pager.Layout(0, 0, 100, 100);
            // A leftward drag from x 80 to 20 over a 100-wide pager, a swipe to the next page.
            foreach (var (action, x) in new[] { (MotionEventActions.Down, 80f), (MotionEventActions.Move, 20f), (MotionEventActions.Up, 20f) })
            {
                // Events enter through the parent, whose Scroller would take over at the Move;
                // ending on page 1 shows that the pager kept the gesture.
                parent.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, x, 50));
            }
            Assert.Equal(1, pager.CurrentItem);
        });
    }

    [Fact]
    public void SlidingTabLayoutHasATabPerPageAndFollowsThePager()
    {
        MainLoop.Run(() =>
        {
            var pager = new ViewPager(Application.Context) { Adapter = new Pages("A", "B", "C") };
            var tabs = new SlidingTabLayout(Application.Context);
            tabs.SetViewPager(pager);
            // The tab strip is the layout's first child, with one TextView per page title.
            var strip = (ViewGroup)tabs.GetChildAt(0);
            tabs.SetTabText(1, "Second");
            Assert.Equal(new[] { "A", "Second", "C" }, Enumerable.Range(0, strip.ChildCount).Select(i => ((TextView)strip.GetChildAt(i)).Text));

            // The layout is 100 wide while the strip holds three 100-wide tabs, so later tabs are
            // only reached by scrolling.
            tabs.Layout(0, 0, 100, 40);
            strip.Layout(0, 0, 300, 40);
            for (var i = 0; i < 3; i++)
            {
                strip.GetChildAt(i).Layout(i * 100, 0, i * 100 + 100, 40);
            }
            strip.GetChildAt(2).PerformClick();
            Assert.Equal(2, pager.CurrentItem);
            pager.CurrentItem = 1;
            // Selecting page 1 scrolls to 76: the second tab's left edge of 100, less 24.
            Assert.Equal(100 - 24, tabs.ScrollX);
            tabs.ScrollToTab(0, 0);
            Assert.Equal(0, tabs.ScrollX);
            // Given another pager, the indicator moves to its page 0 and no longer follows the first one.
            tabs.SetViewPager(new ViewPager(Application.Context) { Adapter = new Pages("D", "E") });
            pager.CurrentItem = 2;
            // Tab 0 is laid out again and the strip redrawn, so the bottom row under it can be
            // sampled.
            strip.GetChildAt(0).Layout(0, 0, 100, 40);
            var bitmap = Bitmap.CreateBitmap(300, 40, Bitmap.Config.Argb8888);
            strip.Draw(new Canvas(bitmap));
            Assert.Equal(unchecked((int)0xFF33B5E5), bitmap.GetPixel(50, 39));
        });
    }

    [Fact]
    public void SlidingTabStripDrawsIndicatorAndDividersBlendingAsThePagerMoves()
    {
        MainLoop.Run(() =>
        {
            // Two 20-wide tabs on a 40 by 20 strip; red and blue are the indicator colors of the
            // first and second tab, and green is the divider color.
            var strip = new SlidingTabStrip(Application.Context);
            strip.AddView(new View(Application.Context));
            strip.AddView(new View(Application.Context));
            strip.Layout(0, 0, 40, 20);
            strip.GetChildAt(0).Layout(0, 0, 20, 20);
            strip.GetChildAt(1).Layout(20, 0, 40, 20);
            int red = Color.Rgb(255, 0, 0), blue = Color.Rgb(0, 0, 255), green = Color.Rgb(0, 255, 0);
            strip.SetSelectedIndicatorColors(red, blue);
            strip.SetDividerColors(green);

            Bitmap Draw()
            {
                var bitmap = Bitmap.CreateBitmap(40, 20, Bitmap.Config.Argb8888);
                strip.Draw(new Canvas(bitmap));
                return bitmap;
            }

            var still = Draw();
            // At rest the indicator is red under tab 0 on the bottom row, and nothing is drawn
            // under tab 1.
            Assert.Equal((red, 0), (still.GetPixel(5, 19), still.GetPixel(25, 19)));
            // A green divider sits between the tabs at x 20 and stops short of the top.
            Assert.Equal((green, 0), (still.GetPixel(20, 10), still.GetPixel(20, 2)));

            // A quarter of the way to the next tab: the indicator spans 5..25, a quarter blue.
            strip.OnViewPagerPageChanged(0, 0.25f);
            var moving = Draw();
            // Pixel 2 lies left of the indicator and stays empty. Pixel 22 mixes 0.75 red with
            // 0.25 blue: 255 times 0.75 is 191.25 and 255 times 0.25 is 63.75, both rounded down.
            Assert.Equal((0, (int)Color.Rgb(191, 0, 63)), (moving.GetPixel(2, 19), moving.GetPixel(22, 19)));
        });
    }
}
