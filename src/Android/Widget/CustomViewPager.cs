using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace Android.Widget;

[Register("android.widget.CustomViewPager")]
public class CustomViewPager : ViewPager
{
	public CustomViewPager(Context context)
		: base(context)
	{
	}
	public CustomViewPager(Context context, IAttributeSet attrs)
		: base(context, attrs)
	{
	}
	/// <summary>
	/// A gesture that starts on the pager stays with it: the parents are asked not to intercept
	/// it, so a horizontal swipe inside a scrolling container still turns the page.
	/// </summary>
	public override bool DispatchTouchEvent(MotionEvent e)
	{
		if (e.Action == MotionEventActions.Down)
		{
			Parent?.RequestDisallowInterceptTouchEvent(true);
		}
		return base.DispatchTouchEvent(e);
	}
}
