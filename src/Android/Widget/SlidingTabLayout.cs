using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace Android.Widget;

/// <summary>
/// A scrollable row of tabs over a ViewPager: one tab per page, titled from the adapter. Tapping a
/// tab selects its page, and the row follows the pager, keeping the selected tab in view.
/// </summary>
[Register("android.widget.SlidingTabLayout")]
public class SlidingTabLayout : HorizontalScrollView
{
	/// <summary>
	/// Gives the indicator and divider colour of each tab.
	/// </summary>
	public interface ITabColorizer
	{
		int GetIndicatorColor(int position);
		int GetDividerColor(int position);
	}

	/// <summary>
	/// How far, in pixels, the selected tab stays from the left edge after scrolling.
	/// </summary>
	const int TitleOffset = 24;

	int _tabViewLayoutId;
	int _tabViewTextViewId;
	ViewPager _viewPager;
	ViewPager.IOnPageChangeListener _viewPagerPageChangeListener;
	InternalViewPagerListener _internalViewPagerListener;
	readonly SlidingTabStrip _tabStrip;

	public SlidingTabLayout(Context context)
		: this(context, null)
	{
	}
	public SlidingTabLayout(Context context, IAttributeSet attrs)
		: base(context, attrs)
	{
		// Lets the strip fill the layout when the tabs are narrower than it.
		FillViewport = true;
		_tabStrip = new SlidingTabStrip(context);
		AddView(_tabStrip, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
	}
	public void SetCustomTabColorizer(ITabColorizer tabColorizer)
	{
		_tabStrip.SetCustomTabColorizer(tabColorizer);
	}
	public void SetSelectedIndicatorColors(params int[] colors)
	{
		_tabStrip.SetSelectedIndicatorColors(colors);
	}
	public void SetDividerColors(params int[] colors)
	{
		_tabStrip.SetDividerColors(colors);
	}
	/// <summary>
	/// The listener hears the pager's changes after this layout has followed them.
	/// </summary>
	public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
	{
		_viewPagerPageChangeListener = listener;
	}
	/// <summary>
	/// Tabs are inflated from the layout, and their title goes into its text view; call before
	/// SetViewPager.
	/// </summary>
	public void SetCustomTabView(int layoutResId, int textViewId)
	{
		_tabViewLayoutId = layoutResId;
		_tabViewTextViewId = textViewId;
	}
	/// <summary>
	/// Replaces the tabs with one per page of the pager and moves the indicator to the pager's
	/// current page. One listener follows the pager: it leaves the previous pager before it joins
	/// the new one.
	/// </summary>
	public void SetViewPager(ViewPager viewPager)
	{
		_tabStrip.RemoveAllViews();
		_viewPager?.RemoveOnPageChangeListener(_internalViewPagerListener);
		_viewPager = viewPager;
		if (viewPager != null)
		{
			viewPager.AddOnPageChangeListener(_internalViewPagerListener ??= new InternalViewPagerListener(this));
			PopulateTabStrip();
			_tabStrip.OnViewPagerPageChanged(viewPager.CurrentItem, 0f);
		}
	}
	public void SetTabText(int position, string text)
	{
		var title = GetTabTitleView(_tabStrip.GetChildAt(position));
		if (title != null)
		{
			title.Text = text;
		}
	}
	/// <summary>
	/// Scrolls so the tab, moved by the offset in pixels, stands TitleOffset from the left edge;
	/// the first tab at offset 0 stays at the very start.
	/// </summary>
	public void ScrollToTab(int tabIndex, int positionOffset)
	{
		var tabStripChildCount = _tabStrip.ChildCount;
		if (tabStripChildCount == 0 || tabIndex < 0 || tabIndex >= tabStripChildCount)
		{
			return;
		}

		var selectedChild = _tabStrip.GetChildAt(tabIndex);
		var targetScrollX = selectedChild.Left + positionOffset;
		if (tabIndex > 0 || positionOffset > 0)
		{
			targetScrollX -= TitleOffset;
		}
		ScrollTo(targetScrollX, 0);
	}
	void PopulateTabStrip()
	{
		var adapter = _viewPager.Adapter;
		for (var i = 0; i < adapter.Count; i++)
		{
			var tabView = _tabViewLayoutId != 0
				? LayoutInflater.From(Context).Inflate(_tabViewLayoutId, _tabStrip, false)
				: new TextView(Context);
			GetTabTitleView(tabView).Text = adapter.GetPageTitle(i);
			var position = i;
			tabView.Click += (sender, e) => _viewPager.CurrentItem = position;
			_tabStrip.AddView(tabView);
		}
	}
	TextView GetTabTitleView(View tabView)
	{
		return _tabViewLayoutId != 0 ? tabView?.FindViewById<TextView>(_tabViewTextViewId) : tabView as TextView;
	}
	class InternalViewPagerListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
	{
		readonly SlidingTabLayout _layout;
		int _scrollState;

		public InternalViewPagerListener(SlidingTabLayout layout)
		{
			_layout = layout;
		}
		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{
			var strip = _layout._tabStrip;
			if (position < 0 || position >= strip.ChildCount)
			{
				return;
			}

			strip.OnViewPagerPageChanged(position, positionOffset);
			var selectedTitle = strip.GetChildAt(position);
			var extraOffset = (int)(positionOffset * selectedTitle.Width);
			_layout.ScrollToTab(position, extraOffset);
			_layout._viewPagerPageChangeListener?.OnPageScrolled(position, positionOffset, positionOffsetPixels);
		}
		public void OnPageScrollStateChanged(int state)
		{
			_scrollState = state;
			_layout._viewPagerPageChangeListener?.OnPageScrollStateChanged(state);
		}
		public void OnPageSelected(int position)
		{
			// While the user drags, OnPageScrolled already moves the strip.
			if (_scrollState == ViewPager.ScrollStateIdle)
			{
				_layout._tabStrip.OnViewPagerPageChanged(position, 0f);
				_layout.ScrollToTab(position, 0);
			}
			_layout._viewPagerPageChangeListener?.OnPageSelected(position);
		}
	}
}
