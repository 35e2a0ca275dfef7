using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget;

/// <summary>
/// The row of tabs inside a SlidingTabLayout. It draws the selected tab's indicator along its
/// bottom edge and a divider after each tab but the last; while the pager moves, the indicator
/// slides towards the next tab and its colour blends into that tab's colour.
/// </summary>
[Register("android.widget.SlidingTabStrip")]
public class SlidingTabStrip : LinearLayout
{
	const int SelectedIndicatorThickness = 6;
	const int DividerThickness = 1;
	const float DividerHeight = 0.5f;
	const int DefaultSelectedIndicatorColor = unchecked((int)0xFF33B5E5);
	const int DefaultDividerColor = 0x20000000;

	readonly Paint _paint = new Paint();
	SlidingTabLayout.ITabColorizer _customTabColorizer;
	readonly SimpleTabColorizer _defaultTabColorizer = new SimpleTabColorizer();
	int _selectedPosition;
	float _selectionOffset;

	public SlidingTabStrip(Context context)
		: this(context, null)
	{
	}
	public SlidingTabStrip(Context context, IAttributeSet attrs)
		: base(context, attrs)
	{
		_defaultTabColorizer.IndicatorColors = [DefaultSelectedIndicatorColor];
		_defaultTabColorizer.DividerColors = [DefaultDividerColor];
	}
	public void SetCustomTabColorizer(SlidingTabLayout.ITabColorizer customTabColorizer)
	{
		_customTabColorizer = customTabColorizer;
		Invalidate();
	}
	/// <summary>
	/// The colours repeat over the tabs: with two colours, tabs 0, 2, 4... take the first.
	/// </summary>
	public void SetSelectedIndicatorColors(params int[] colors)
	{
		// Setting colours drops a custom colorizer, so the colours take effect.
		_customTabColorizer = null;
		_defaultTabColorizer.IndicatorColors = colors;
		Invalidate();
	}
	public void SetDividerColors(params int[] colors)
	{
		_customTabColorizer = null;
		_defaultTabColorizer.DividerColors = colors;
		Invalidate();
	}
	/// <summary>
	/// The offset runs from 0 (on the tab at position) to 1 (on the next tab).
	/// </summary>
	public void OnViewPagerPageChanged(int position, float positionOffset)
	{
		_selectedPosition = position;
		_selectionOffset = positionOffset;
		Invalidate();
	}
	protected override void OnDraw(Canvas canvas)
	{
		var height = Height;
		var childCount = ChildCount;
		var tabColorizer = _customTabColorizer ?? _defaultTabColorizer;

		if (childCount > 0)
		{
			var selectedTitle = GetChildAt(_selectedPosition);
			var left = selectedTitle.Left;
			var right = selectedTitle.Right;
			var color = tabColorizer.GetIndicatorColor(_selectedPosition);

			if (_selectionOffset > 0f && _selectedPosition < childCount - 1)
			{
				var nextColor = tabColorizer.GetIndicatorColor(_selectedPosition + 1);
				if (color != nextColor)
				{
					color = BlendColors(nextColor, color, _selectionOffset);
				}

				// The indicator's edges move from the selected tab's towards the next tab's.
				var nextTitle = GetChildAt(_selectedPosition + 1);
				left = (int)(_selectionOffset * nextTitle.Left + (1f - _selectionOffset) * left);
				right = (int)(_selectionOffset * nextTitle.Right + (1f - _selectionOffset) * right);
			}

			_paint.Color = (Color)color;
			canvas.DrawRect(left, height - SelectedIndicatorThickness, right, height, _paint);
		}

		// Dividers stand centred, DividerHeight of the strip's height tall.
		var separatorTop = (int)((height - height * DividerHeight) / 2);
		_paint.StrokeWidth = DividerThickness;
		for (var i = 0; i < childCount - 1; i++)
		{
			var child = GetChildAt(i);
			_paint.Color = (Color)tabColorizer.GetDividerColor(i);
			canvas.DrawLine(child.Right, separatorTop, child.Right, height - separatorTop, _paint);
		}
	}
	/// <summary>
	/// Mixes two colours: ratio 1 gives color1, 0 gives color2.
	/// </summary>
	static int BlendColors(int color1, int color2, float ratio)
	{
		var inverseRatio = 1f - ratio;
		var r = Red(color1) * ratio + Red(color2) * inverseRatio;
		var g = Green(color1) * ratio + Green(color2) * inverseRatio;
		var b = Blue(color1) * ratio + Blue(color2) * inverseRatio;
		return Color.Rgb((int)r, (int)g, (int)b);
	}
	public static int Red(int color) => (color >> 16) & 0xFF;
	public static int Green(int color) => (color >> 8) & 0xFF;
	public static int Blue(int color) => color & 0xFF;
	class SimpleTabColorizer : SlidingTabLayout.ITabColorizer
	{
		public int[] IndicatorColors;
		public int[] DividerColors;
		public int GetIndicatorColor(int position) => IndicatorColors[position % IndicatorColors.Length];
		public int GetDividerColor(int position) => DividerColors[position % DividerColors.Length];
	}
}
