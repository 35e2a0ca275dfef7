// Stand-in for the Android platform (Mono.Android): a view that holds child views. Adding a view
// that already has a parent throws, as on Android; a child without layout params gets the group's
// default ones.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
    public abstract class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ChildCount => _children.Count;

        /// <returns>the child, or null when the index is out of range</returns>
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null)
                throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (index > _children.Count)
                throw new Java.Lang.IndexOutOfBoundsException("index=" + index + " count=" + _children.Count);
            child.LayoutParameters = @params;
            if (index < 0)
                _children.Add(child);
            else
                _children.Insert(index, child);
            child.Parent = this;
            OnViewAdded(child);
        }

        public virtual void RemoveView(View view)
        {
            var index = _children.IndexOf(view);
            if (index >= 0)
                RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = _children[index];
            child.FindFocus()?.ClearFocus();
            _children.RemoveAt(index);
            child.Parent = null;
            OnViewRemoved(child);
        }

        public virtual void RemoveAllViews()
        {
            for (var i = _children.Count - 1; i >= 0; i--)
                RemoveViewAt(i);
        }

        /// <summary>Takes the children off without focus changes or OnViewRemoved (as for a relayout).</summary>
        protected void DetachAllViewsFromParent()
        {
            foreach (var child in _children)
                child.Parent = null;
            _children.Clear();
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void OnViewRemoved(View child)
        {
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>Layout params from a layout file's android:layout_width/layout_height.</summary>
        internal LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            var defaults = GenerateDefaultLayoutParams();
            // A missing attribute keeps the default here, while Android throws when layout_width
            // or layout_height is absent.
            defaults.Width = ParseSize(attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_width"), defaults.Width);
            defaults.Height = ParseSize(attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_height"), defaults.Height);
            return defaults;
        }

        static int ParseSize(string value, int fallback)
        {
            if (value == null)
                return fallback;
            if (value == "match_parent" || value == "fill_parent")
                return LayoutParams.MatchParent;
            if (value == "wrap_content")
                return LayoutParams.WrapContent;
            // Units are dropped here instead of being converted by screen density as on Android.
            // "48dp" and "48px" both give 48 and "2.5dip" gives 2, while "2in" or "@dimen/x" fail
            // to parse and give the fallback.
            var digits = value.TrimEnd('d', 'p', 'i', 'x', 's');
            return float.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var size) ? (int)size : fallback;
        }

        public override bool HasFocus => FindFocus() != null;

        public override View FindFocus()
        {
            var focused = base.FindFocus();
            for (var i = 0; focused == null && i < _children.Count; i++)
                focused = _children[i].FindFocus();
            return focused;
        }

        internal override View FindViewTraversal(int id)
        {
            var found = base.FindViewTraversal(id);
            for (var i = 0; found == null && i < _children.Count; i++)
                found = _children[i].FindViewTraversal(id);
            return found;
        }

        protected override void DispatchSaveInstanceState(Android.Util.SparseArray container)
        {
            base.DispatchSaveInstanceState(container);
            foreach (var child in _children.ToArray())
                child.SaveHierarchyState(container);
        }

        protected override void DispatchRestoreInstanceState(Android.Util.SparseArray container)
        {
            base.DispatchRestoreInstanceState(container);
            foreach (var child in _children.ToArray())
                child.RestoreHierarchyState(container);
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in _children.ToArray())
            {
                if (child.Visibility != ViewStates.Visible)
                    continue;
                canvas.Save();
                canvas.Translate(child.Left - ScrollX, child.Top - ScrollY);
                child.Draw(canvas);
                canvas.Restore();
            }
        }

        /// <summary>Offers the event to OnInterceptTouchEvent, then to the topmost child under it, then
        /// to this group's OnTouchEvent.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
                _disallowIntercept = false;
            if (_disallowIntercept || !OnInterceptTouchEvent(e))
            {
                // Every event is hit-tested again here. Android sends the rest of a gesture to the
                // child that took its Down, even after the finger leaves that child, and sends
                // that child Cancel when the group intercepts.
                for (var i = _children.Count - 1; i >= 0; i--)
                {
                    var child = _children[i];
                    var x = e.GetX() + ScrollX;
                    var y = e.GetY() + ScrollY;
                    if (child.Visibility != ViewStates.Visible || x < child.Left || x >= child.Right || y < child.Top || y >= child.Bottom)
                        continue;
                    if (child.DispatchTouchEvent(e.OffsetCopy(ScrollX - child.Left, ScrollY - child.Top)))
                        return true;
                }
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        bool _disallowIntercept;

        /// <summary>Keeps this group and its parents from intercepting the rest of the gesture.</summary>
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            _disallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }
}
