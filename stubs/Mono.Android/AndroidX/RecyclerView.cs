// Stand-in for the Android platform (AndroidX.RecyclerView): a recycler view lays out every item of
// its adapter (everything is "on screen") once it has both an adapter and a layout manager, and again
// on NotifyDataSetChanged. View holders are created per view type and reused: on each layout every
// holder is recycled (OnViewRecycled), then holders are taken by view type and rebound. Scrolling
// moves the content offset, not the view's ScrollY; the scroll range is the view's size, or more once
// the content is scrolled past it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const long NoId = -1;

        readonly List<ViewHolder> _attached = new();
        readonly List<ViewHolder> _pool = new();
        Adapter _adapter;
        LayoutManager _layoutManager;
        int _scrollOffset;

        public RecyclerView(Context context) : base(context)
        {
        }

        public Adapter GetAdapter() => _adapter;

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.Changed -= LayoutItems;
                RecycleAll();
                _pool.Clear();
            }
            _adapter = adapter;
            if (_adapter != null)
                _adapter.Changed += LayoutItems;
            LayoutItems();
        }

        public LayoutManager GetLayoutManager() => _layoutManager;

        public void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager?.Attach(null);
            _layoutManager = layout;
            _layoutManager?.Attach(this);
            LayoutItems();
        }

        /// <exception cref="Java.Lang.IllegalArgumentException">when the view is not a child of this view</exception>
        public ViewHolder GetChildViewHolder(View child)
            => _attached.FirstOrDefault(h => h.ItemView == child)
               ?? throw new Java.Lang.IllegalArgumentException("View " + child + " is not a direct child of " + this);

        public void ScrollToPosition(int position)
        {
        }

        public void SmoothScrollToPosition(int position)
        {
        }

        /// <summary>Scrolls the content; as on Android, the view's own ScrollY stays 0.</summary>
        public void ScrollBy(int x, int y) => _scrollOffset = Math.Max(0, _scrollOffset + y);

        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);

        public int ComputeVerticalScrollRange() => Math.Max(Height, ComputeVerticalScrollOffset() + ComputeVerticalScrollExtent());

        public int ComputeVerticalScrollOffset() => _scrollOffset;

        public int ComputeVerticalScrollExtent() => Height;

        void RecycleAll()
        {
            foreach (var holder in _attached.ToArray())
                Recycle(holder);
        }

        void Recycle(ViewHolder holder)
        {
            _attached.Remove(holder);
            RemoveView(holder.ItemView);
            holder.Position = NoPosition;
            _adapter.OnViewRecycled(holder);
            _pool.Add(holder);
        }

        void LayoutItems()
        {
            if (_adapter == null || _layoutManager == null)
            {
                if (_adapter != null)
                    RecycleAll();
                return;
            }

            RecycleAll();
            var count = _adapter.ItemCount;
            var types = new int[count];
            for (var position = 0; position < count; position++)
                types[position] = _adapter.GetItemViewType(position);

            for (var position = 0; position < count; position++)
            {
                var holder = _pool.FirstOrDefault(h => h.ItemViewType == types[position]);
                if (holder != null)
                    _pool.Remove(holder);
                else
                {
                    holder = _adapter.OnCreateViewHolder(this, types[position]);
                    holder.ItemViewType = types[position];
                }
                holder.Position = position;
                _adapter.OnBindViewHolder(holder, position);
                _attached.Add(holder);
                AddView(holder.ItemView);
            }
        }

        internal int FirstLaidOutPosition => _attached.Count > 0 ? _attached[0].Position : NoPosition;

        internal int LastLaidOutPosition => _attached.Count > 0 ? _attached[^1].Position : NoPosition;

        public abstract class Adapter : Java.Lang.Object
        {
            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            internal event Action Changed;

            public abstract int ItemCount { get; }

            public virtual long GetItemId(int position) => NoId;

            public virtual int GetItemViewType(int position) => 0;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            /// <param name="holder">the ViewHolder that was recycled</param>
            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            /// <summary>Tells the views showing this adapter to lay out again.</summary>
            public void NotifyDataSetChanged() => Changed?.Invoke();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public View ItemView { get; }

            internal int Position { get; set; } = NoPosition;

            /// <summary>The holder's position in the adapter, or NoPosition when it is not laid out.</summary>
            public int AdapterPosition => Position;


            public int ItemViewType { get; internal set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; private set; }

            internal void Attach(RecyclerView recyclerView) => RecyclerView = recyclerView;
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }

        public int FindFirstVisibleItemPosition() => RecyclerView?.FirstLaidOutPosition ?? RecyclerView.NoPosition;

        public int FindLastVisibleItemPosition() => RecyclerView?.LastLaidOutPosition ?? RecyclerView.NoPosition;
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        /// <summary>A user's pull to refresh (not an Android API): when enabled and not already
        /// refreshing, shows the refresh indicator (Refreshing) and raises Refresh.</summary>
        public void PullToRefresh()
        {
            if (!Enabled || Refreshing)
                return;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
