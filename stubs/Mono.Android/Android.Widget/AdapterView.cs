// Stand-in for the Android platform (Mono.Android): adapters and the views they fill. Setting an
// adapter, or the adapter's NotifyDataSetChanged, lays the view out at once: a list creates a child
// for every position through adapter.GetView (everything is "on screen"), reusing an old child of
// the same view type as convertView; a spinner shows the selected position's view as its child.
// PerformItemClick is a user's tap on a row; Spinner.SetSelection a user's choice.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }
    }
}

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        bool HasStableIds { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> _observers = new();

        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }
        public virtual bool HasStableIds => false;
        public virtual int ViewTypeCount => 1;
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public virtual int GetItemViewType(int position) => 0;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;

        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            // Android's observable throws on a null or already registered observer and on
            // unregistering one that was never registered. This stub adds duplicates, so an
            // observer registered twice is notified twice, and it ignores unknown removals.
            lock (_observers)
                _observers.Add(observer);
        }

        public virtual void UnregisterDataSetObserver(DataSetObserver observer)
        {
            lock (_observers)
                _observers.Remove(observer);
        }

        /// <summary>Tells the views showing this adapter to lay out again.</summary>
        public void NotifyDataSetChanged()
        {
            DataSetObserver[] observers;
            lock (_observers)
                observers = _observers.ToArray();
            foreach (var observer in observers)
                observer.OnChanged();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>
        /// Every row is a child here, so these positions span all rows: with 50 items First is 0
        /// and Last is 49, where Android reports only the rows on screen. With no children both
        /// give -1.
        /// </summary>
        public int FirstVisiblePosition => ChildCount > 0 ? 0 : InvalidPosition;

        public int LastVisiblePosition => ChildCount - 1;

        public int SelectedItemPosition { get; private protected set; } = InvalidPosition;

        public abstract void SetSelection(int position);

        /// <summary>What a tap on a row does: raises ItemClick.</summary>
        /// <returns>true if a handler was called</returns>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handler = ItemClick;
            handler?.Invoke(this, new ItemClickEventArgs(position));
            return handler != null;
        }

        private protected void RaiseItemSelected()
            => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this));

        private protected sealed class Observer : DataSetObserver
        {
            readonly Action _onChanged;

            public Observer(Action onChanged)
            {
                _onChanged = onChanged;
            }

            public override void OnChanged() => _onChanged();
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent)
            {
                Parent = parent;
            }

            public AdapterView Parent { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public abstract T Adapter { get; set; }
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        readonly Dictionary<View, int> _viewTypes = new();
        readonly Dictionary<int, List<View>> _recycleBin = new();
        readonly DataSetObserver _observer;
        IListAdapter _adapter;
        ChoiceMode _choiceMode;
        SparseBooleanArray _checkStates;

        protected AbsListView(Context context) : base(context)
        {
            _observer = new Observer(LayoutChildren);
        }

        public override IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                _recycleBin.Clear();
                _checkStates?.Clear();
                SelectedItemPosition = InvalidPosition;
                RemoveAllViews();
                _viewTypes.Clear();
                LayoutChildren();
            }
        }

        /// <summary>
        /// The value is only stored and nothing here reads it, whereas Android lays the rows out
        /// from the bottom when it is set.
        /// </summary>
        public bool StackFromBottom { get; set; }

        public ChoiceMode ChoiceMode
        {
            get => _choiceMode;
            set
            {
                _choiceMode = value;
                // A fresh array is made on every set, so setting Multiple again drops the earlier
                // checks, while Android keeps its existing check states when the choice mode
                // changes.
                _checkStates = value == ChoiceMode.None ? null : new SparseBooleanArray();
            }
        }

        /// <summary>The check states by position; null when ChoiceMode is None. As on Android, a
        /// position unchecked in multiple choice stays with the value false.</summary>
        public SparseBooleanArray CheckedItemPositions => _checkStates;

        public bool IsItemChecked(int position) => _checkStates != null && _checkStates.Get(position);

        public void SetItemChecked(int position, bool value)
        {
            if (_checkStates == null)
                return;
            if (_choiceMode == ChoiceMode.Single && value)
                _checkStates.Clear();
            if (value || _choiceMode == ChoiceMode.Multiple)
                _checkStates.Put(position, value);
            else
                _checkStates.Delete(position);
        }

        /// <summary>A tap on a row: updates its check state by ChoiceMode, then raises ItemClick.</summary>
        public override bool PerformItemClick(View view, int position, long id)
        {
            if (_choiceMode == ChoiceMode.Multiple)
                SetItemChecked(position, !IsItemChecked(position));
            else if (_choiceMode == ChoiceMode.Single)
                SetItemChecked(position, true);
            return base.PerformItemClick(view, position, id);
        }

        public override void SetSelection(int position)
        {
            if (_adapter != null && position >= 0 && position < _adapter.Count)
                SelectedItemPosition = position;
        }

        // Everything is on screen, so scrolling to a position shows nothing new; scrolling by a
        // distance moves ScrollY.
        public void SmoothScrollToPosition(int position)
        {
        }

        public void SmoothScrollToPosition(int position, int boundPosition)
        {
        }

        public void SmoothScrollToPositionFromTop(int position, int offset)
        {
        }

        /// <summary>
        /// The distance is applied at once and duration is ignored, whereas Android animates the
        /// scroll over that duration.
        /// </summary>
        public void SmoothScrollBy(int distance, int duration) => ScrollY += distance;

        void LayoutChildren()
        {
            var old = new List<View>();
            for (var i = 0; i < ChildCount; i++)
                old.Add(GetChildAt(i));
            DetachAllViewsFromParent();
            foreach (var view in old)
            {
                if (_viewTypes.TryGetValue(view, out var type) && type >= 0)
                {
                    if (!_recycleBin.TryGetValue(type, out var scrap))
                        _recycleBin[type] = scrap = new List<View>();
                    scrap.Add(view);
                }
            }
            _viewTypes.Clear();

            var count = _adapter?.Count ?? 0;
            for (var position = 0; position < count; position++)
            {
                var type = _adapter.GetItemViewType(position);
                View convertView = null;
                if (type >= 0 && _recycleBin.TryGetValue(type, out var scrap) && scrap.Count > 0)
                {
                    // the view that showed this position before, else the last one recycled
                    convertView = position < old.Count && scrap.Contains(old[position]) ? old[position] : scrap[^1];
                    scrap.Remove(convertView);
                }
                var child = _adapter.GetView(position, convertView, this);
                AddView(child);
                _viewTypes[child] = type;
            }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        /// <summary>A third of the view's height, as Android's list scrolls by at most.</summary>
        public int MaxScrollAmount => (int)(0.33f * Height);
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }
    }

    /// <summary>Shows the selected item's view (adapter.GetView) as its only child. Setting an adapter
    /// selects its first item without raising ItemSelected; SetSelection to another position lays
    /// out again and raises ItemSelected. The drop-down rows come from adapter.GetDropDownView.</summary>
    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        readonly DataSetObserver _observer;
        ISpinnerAdapter _adapter;
        int _childType = -1;

        public Spinner(Context context) : base(context)
        {
            // This observer only clamps the selection and lays out again, raising no ItemSelected,
            // unlike Android, which tells its listener when a data change moves the selection.
            // Example: the count drops to 0 with position 2 selected, 2 >= 0 gives -1, and
            // LayoutSelected shows nothing.
            _observer = new Observer(() =>
            {
                var count = _adapter.Count;
                if (SelectedItemPosition >= count)
                    SelectedItemPosition = count - 1;
                else if (SelectedItemPosition < 0 && count > 0)
                    SelectedItemPosition = 0;
                LayoutSelected();
            });
        }

        public override ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                RemoveAllViews();
                // Android reports this first selection to its listener during the next layout,
                // while this stub raises nothing here.
                SelectedItemPosition = _adapter != null && _adapter.Count > 0 ? 0 : InvalidPosition;
                LayoutSelected();
            }
        }

        /// <summary>Selects a position (positions outside the adapter select nothing).</summary>
        public override void SetSelection(int position)
        {
            if (_adapter == null || position < 0 || position >= _adapter.Count)
                position = InvalidPosition;
            if (position == SelectedItemPosition)
                return;
            SelectedItemPosition = position;
            LayoutSelected();
            if (position != InvalidPosition)
                RaiseItemSelected();
        }

        void LayoutSelected()
        {
            var old = GetChildAt(0);
            DetachAllViewsFromParent();
            if (_adapter == null || SelectedItemPosition < 0)
                return;
            var type = _adapter.GetItemViewType(SelectedItemPosition);
            var child = _adapter.GetView(SelectedItemPosition, type == _childType ? old : null, this);
            AddView(child);
            _childType = type;
        }
    }
}
