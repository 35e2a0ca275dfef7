// Stand-in for the Android platform (Mono.Android): the plain layouts. They keep their children and
// layout params; positions come only from View.Layout().
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
            => new(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The style attribute is ignored and not passed on to the base constructor, whereas
        /// Android applies defStyleAttr as the default style.
        /// </summary>
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
            => Orientation == Orientation.Horizontal
                ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    /// <summary>Scrolls one child horizontally; ScrollTo keeps the child filling the view.</summary>
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// This value is only stored and nothing here reads it, while Android's
        /// HorizontalScrollView stretches a narrower child to the view's width when it measures.
        /// </summary>
        public bool FillViewport { get; set; }

        /// <summary>Scrolls so that x stays within 0..child width - view width.</summary>
        public override void ScrollTo(int x, int y)
        {
            if (ChildCount > 0)
            {
                var child = GetChildAt(0);
                x = Clamp(x, Width, child.Width);
                y = 0;
            }
            base.ScrollTo(x, y);
        }

        static int Clamp(int n, int my, int child)
        {
            if (my >= child || n < 0)
                return 0;
            return my + n > child ? child - my : n;
        }
    }
}
