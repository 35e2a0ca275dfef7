// Stand-in for the Android platform (Mono.Android): views keep their state and raise the events
// binders listen to. PerformClick()/PerformLongClick() are what a user's tap does; RequestFocus()
// and ClearFocus() move the one focus of a view tree and raise FocusChange; DispatchTouchEvent()
// delivers a user's touch. Sizes follow a simple model: Layout(l, t, r, b) places a view (its
// measured height is its height); nothing is placed automatically.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    public interface IViewParent : Android.Runtime.IJavaObject
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        IOnClickListener _onClick;
        IOnLongClickListener _onLongClick;
        bool _focused;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public Context Context { get; }

        public int Id { get; set; } = NoId;

        public IViewParent Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;

        public virtual bool Enabled { get; set; } = true;

        public virtual bool Selected { get; set; }

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool Clickable { get; set; }

        public bool SaveEnabled { get; set; } = true;

        public int ScrollX { get; set; }

        public int ScrollY { get; set; }

        public virtual void ScrollTo(int x, int y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        #region Size and drawing

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredHeight => Height;

        /// <summary>Places the view at these coordinates of its parent.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        /// <summary>Draws the view, then its children.</summary>
        public virtual void Draw(Canvas canvas)
        {
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        public void Invalidate()
        {
        }

        public void PostInvalidate()
        {
        }

        #endregion

        #region Clicks

        public event EventHandler Click
        {
            add
            {
                if (_onClick is not ClickHandlers handlers)
                    SetOnClickListener(handlers = new ClickHandlers());
                handlers.Handler += value;
            }
            remove
            {
                if (_onClick is ClickHandlers handlers)
                    handlers.Handler -= value;
            }
        }

        public void SetOnClickListener(IOnClickListener l)
        {
            if (l != null)
                Clickable = true;
            _onClick = l;
        }

        public void SetOnLongClickListener(IOnLongClickListener l)
        {
            _onLongClick = l;
        }

        /// <summary>What a user's tap does: calls the click listener.</summary>
        /// <returns>true if a listener was called</returns>
        public virtual bool PerformClick()
        {
            if (_onClick == null)
                return false;
            _onClick.OnClick(this);
            return true;
        }

        /// <summary>What a user's long press does: calls the long click listener.</summary>
        /// <returns>true if the listener consumed it</returns>
        public virtual bool PerformLongClick() => _onLongClick != null && _onLongClick.OnLongClick(this);

        public interface IOnClickListener : Android.Runtime.IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener : Android.Runtime.IJavaObject
        {
            bool OnLongClick(View v);
        }

        sealed class ClickHandlers : Java.Lang.Object, IOnClickListener
        {
            public EventHandler Handler;

            public void OnClick(View v) => Handler?.Invoke(v, EventArgs.Empty);
        }

        #endregion

        #region Touch

        /// <summary>Delivers a touch event to this view (a user's touch).</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        #endregion

        #region Focus

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public bool IsFocused => _focused;

        /// <summary>True when this view or one of its descendants has the focus.</summary>
        public virtual bool HasFocus => _focused;

        /// <summary>Gives this view the focus of its view tree, taking it from the view that had it.</summary>
        public bool RequestFocus()
        {
            if (!Focusable || !Enabled || Visibility != ViewStates.Visible)
                return false;
            if (_focused)
                return true;
            FindRoot().FindFocus()?.SetFocused(false);
            SetFocused(true);
            return true;
        }

        public void ClearFocus()
        {
            if (_focused)
                SetFocused(false);
        }

        /// <returns>the focused view in this subtree, or null</returns>
        public virtual View FindFocus() => _focused ? this : null;

        void SetFocused(bool focused)
        {
            _focused = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        View FindRoot()
        {
            var view = this;
            while (view.Parent is View parent)
                view = parent;
            return view;
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        #endregion

        #region Finding views

        /// <returns>this view or the first descendant with the id, or null (always null for NoId)</returns>
        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        #endregion

        #region Instance state

        /// <summary>Saves the state of this view tree into the container, keyed by view id.</summary>
        public void SaveHierarchyState(SparseArray container) => DispatchSaveInstanceState(container);

        /// <summary>Restores the state of this view tree from the container.</summary>
        public void RestoreHierarchyState(SparseArray container) => DispatchRestoreInstanceState(container);

        protected virtual void DispatchSaveInstanceState(SparseArray container)
        {
            if (Id != NoId && SaveEnabled)
            {
                var state = OnSaveInstanceState();
                if (state != null)
                    container.Put(Id, (Java.Lang.Object)state);
            }
        }

        protected virtual void DispatchRestoreInstanceState(SparseArray container)
        {
            if (Id != NoId && container.Get(Id) is IParcelable state)
                OnRestoreInstanceState(state);
        }

        protected virtual IParcelable OnSaveInstanceState() => SavedState.Empty;

        protected virtual void OnRestoreInstanceState(IParcelable state)
        {
        }

        /// <summary>The saved state of one view.</summary>
        internal sealed class SavedState : Java.Lang.Object, IParcelable
        {
            public static readonly SavedState Empty = new(null);

            public SavedState(object value)
            {
                Value = value;
            }

            public object Value { get; }
        }

        #endregion
    }
}
