// Stand-in for the Android platform (AndroidX.ViewPager): a pager over its adapter's pages (it
// shows no page views). Setting CurrentItem selects a page; a user's swipe arrives as touch events
// (DispatchTouchEvent: Down, Move..., Up): while dragging, listeners get OnPageScrolled with the
// offset the finger moved across the pager's width (set it with Layout()); on Up the pager settles
// on the next or previous page when the drag passed half the width, else springs back.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        readonly List<IOnPageChangeListener> _listeners = new();
        PagerAdapter _adapter;
        int _currentItem;
        float? _downX;
        int _scrollState = ScrollStateIdle;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                    _adapter.Changed -= OnAdapterChanged;
                _adapter = value;
                if (_adapter != null)
                    _adapter.Changed += OnAdapterChanged;
                _currentItem = 0;
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set => SetCurrentItem(value, false);
        }

        /// <summary>
        /// smoothScroll is ignored, so the page changes at once with no scroll state changes,
        /// whereas Android animates a smooth scroll and reports the settling state.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count <= 0)
                return;
            item = Math.Clamp(item, 0, _adapter.Count - 1);
            if (item == _currentItem)
                return;
            _currentItem = item;
            ForEachListener(l => l.OnPageSelected(item));
            ForEachListener(l => l.OnPageScrolled(item, 0, 0));
        }

        void OnAdapterChanged()
        {
            if (_currentItem >= _adapter.Count && _adapter.Count > 0)
                SetCurrentItem(_adapter.Count - 1, false);
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled || _adapter == null || _adapter.Count == 0)
                return false;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _downX = e.GetX();
                    return true;
                case MotionEventActions.Move when _downX != null:
                    SetScrollState(ScrollStateDragging);
                    ReportScroll(_downX.Value - e.GetX());
                    return true;
                case MotionEventActions.Up when _downX != null:
                case MotionEventActions.Cancel when _downX != null:
                    var dx = _downX.Value - e.GetX();
                    _downX = null;
                    if (_scrollState != ScrollStateDragging)
                        return true;
                    var target = _currentItem;
                    // Only the drag distance decides the page here, whereas Android also turns a
                    // short, fast fling into a page change by its velocity.
                    if (e.Action == MotionEventActions.Up && Width > 0 && Math.Abs(dx) > Width / 2f)
                        target += Math.Sign(dx);
                    target = Math.Clamp(target, 0, _adapter.Count - 1);
                    SetScrollState(ScrollStateSettling);
                    if (target != _currentItem)
                    {
                        _currentItem = target;
                        ForEachListener(l => l.OnPageSelected(target));
                    }
                    ForEachListener(l => l.OnPageScrolled(target, 0, 0));
                    SetScrollState(ScrollStateIdle);
                    return true;
            }
            return false;
        }

        void ReportScroll(float dx)
        {
            var width = Math.Max(Width, 1);
            var pixels = Math.Clamp(_currentItem * width + dx, 0, (_adapter.Count - 1) * (float)width);
            var position = (int)(pixels / width);
            var offsetPixels = (int)(pixels - position * width);
            ForEachListener(l => l.OnPageScrolled(position, offsetPixels / (float)width, offsetPixels));
        }

        void SetScrollState(int state)
        {
            if (state == _scrollState)
                return;
            _scrollState = state;
            ForEachListener(l => l.OnPageScrollStateChanged(state));
        }

        void ForEachListener(Action<IOnPageChangeListener> call)
        {
            foreach (var listener in _listeners.ToArray())
                call(listener);
        }

        public interface IOnPageChangeListener : Android.Runtime.IJavaObject
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        internal event Action Changed;

        /// <summary>Tells the pager that the pages changed (it keeps its current page when it still exists).</summary>
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }
}
