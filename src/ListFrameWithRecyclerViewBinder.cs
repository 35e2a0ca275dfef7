/*
 * Connects a list frame to an AndroidX RecyclerView. Bind installs a ListFrameRecyclerViewAdapter,
 * listens for the frame's property changes and for its data source's collection changes, and
 * offers the binder to the frame as its IScrollManager. A replaced data source or a changed
 * collection ends in ReloadViewData, which refreshes the adapter and redraws every row, while a
 * selection change only restyles the rows on screen. Scroll queries and commands use the
 * RecyclerView's scroll metrics and a LinearLayoutManager, and the adapter translates between data
 * indexes and adapter positions.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace SolmeTix
{
    /// <summary>
    /// Default wrapper for ListFrame and RecyclerView.
    /// </summary>
    public class ListFrameWithRecyclerViewBinder :
        BindingController<RecyclerView, IListFrame>, IScrollManager
    {
        /// <summary>
        /// The collection currently subscribed to, kept so the handler can be removed from the old
        /// source when the data source is replaced or on Unbind.
        /// </summary>
        private INotifyCollectionChanged _lastDataSource;

        private static readonly int[] _emptyArray = new int[] { };

        /// <summary>
        /// Set while a reload is pending; a collection change that finds it set returns without
        /// reloading again, and ReloadViewData clears it first.
        /// </summary>
        private volatile bool _refreshSheduled;

        private bool _updateItemsPosition;
        private ListFrameRecyclerViewAdapter _adapter;

        /// <summary>
        /// Binds to view.
        /// </summary>
        protected override void Bind()
        {
            // The adapter is created and stored before any subscription, so handlers that fire
            // during the rest of Bind find _adapter set.
            View.SetAdapter(_adapter = new ListFrameRecyclerViewAdapter(Frame, View));

            SubscribeOnDataSourceCollectionChanged();
            Frame.PropertyChanged += OnFramePropertyChanged;

            // Passes this binder to Frame.ExtendBy as the IScrollManager, so the explicit
            // interface members below serve that role for the frame.
            Frame.ExtendBy<IScrollManager>(this);

            Frame.ExtentionsChanged += Frame_ExtentionsChanged;

            // Called once directly to handle extensions that were already present before the event
            // subscription.
            Frame_ExtentionsChanged();
        }

        /// <summary>
        /// Performs cleanup of view source.
        /// </summary>
        protected override void Unbind()
        {
            Frame.ExtentionsChanged -= Frame_ExtentionsChanged;
            Frame.PropertyChanged -= OnFramePropertyChanged;

            // Setting the field to null after disposing makes the null checks in the handlers and
            // scroll members return early from then on.
            if (_adapter != null)
            {
                _adapter.Dispose();
                _adapter = null;
            }

            if (_lastDataSource != null)
            {
                _lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
                _lastDataSource = null;
            }

            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A new data source needs a resubscription and a full reload; a selection change needs
            // only the visible rows restyled.
            if (args.PropertyName == nameof(ISelectableDataSourceProvider.DataSource))
                OnDataSourceChanged();

            if (args.PropertyName == nameof(IListFrame.SelectedItemsIndexes))
                UpdateSelectedItemPositions();
        }

        private void SubscribeOnDataSourceCollectionChanged()
        {
            if (_lastDataSource != null)
            {
                _lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
            }

            // A data source that does not implement INotifyCollectionChanged leaves the field
            // null, so changes inside it are not seen until the DataSource property itself
            // changes.
            _lastDataSource = Frame.DataSource as INotifyCollectionChanged;

            if (_lastDataSource is null)
            {
                return;
            }

            _lastDataSource.CollectionChanged += OnDataSourceCollectionChanged;
        }


        private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (_refreshSheduled)
            {
                return;
            }

            _refreshSheduled = true;

            if (_refreshSheduled)
            {
                ReloadViewData();
            }
        }

        private void ReloadViewData()
        {
            // The flag is cleared before the bound check, so an early return does not leave later
            // collection changes blocked.
            _refreshSheduled = false;

            if (!IsBinded)
                return;

            if (_adapter is null)
                return;

            // Refresh runs before NotifyDataSetChanged, so the rebind that follows works from
            // whatever Refresh updated.
            _adapter.Refresh();
            _adapter.NotifyDataSetChanged();
        }


        /// <summary>
        /// Applies the frame's SelectedItemsIndexes to the rows on screen; the adapter applies the
        /// same rule to each row it binds later.
        /// </summary>
        private void UpdateSelectedItemPositions()
        {
            if (_adapter is null)
                return;

            for (var i = 0; i < View.ChildCount; i++)
            {
                var cell = View.GetChildAt(i);
                // AdapterPosition is the adapter's position, which can differ from the data index
                // when the adapter adds header or footer rows.
                _adapter.UpdateSelectedState(cell, View.GetChildViewHolder(cell).AdapterPosition);
            }
        }

        private void OnDataSourceChanged()
        {
            SubscribeOnDataSourceCollectionChanged();
            ReloadViewData();
        }


        void IScrollManager.ScrollToItem(object item, ScrollPosition position, bool animated)
        {
            if (_adapter is null)
                return;

            var originalIndex = Frame.IndexOf(item);

            if (originalIndex == -1) return;

            // Converts the data index to an adapter position, because the RecyclerView scrolls by
            // adapter position.
            int modifiedIndex = _adapter.ConvertRealToVirtualIndex(originalIndex);

            if (animated)
                View.SmoothScrollToPosition(modifiedIndex);
            else
                View.ScrollToPosition(modifiedIndex);
        }

        void IScrollManager.ScrollToItem(int index, ScrollPosition position, bool animated)
        {
            // This overload passes index straight to the RecyclerView as an adapter position, with
            // no conversion through the adapter.
            if (animated)
                View.SmoothScrollToPosition(index);
            else
                View.ScrollToPosition(index);
        }

        bool IScrollManager.IsItemVisible(object item)
        {
            if (_adapter is null)
                return false;

            var originalIndex = Frame.IndexOf(item);

            if (originalIndex == -1)
                return false;

            int modifiedIndex = _adapter.ConvertRealToVirtualIndex(originalIndex);

            // Visibility is read from a LinearLayoutManager's first and last visible positions;
            // any other layout manager type throws NotSupportedException.
            if (!(View.GetLayoutManager() is LinearLayoutManager llm))
                throw new NotSupportedException($"{View.GetLayoutManager().GetType().Name} is not derived from LinearLayoutManager or null");

            var visibleMin = llm.FindFirstVisibleItemPosition();
            var visibleMax = llm.FindLastVisibleItemPosition();

            // Both bounds are inclusive: with visible positions 3 to 6, position 6 counts as
            // visible and position 7 does not.
            return modifiedIndex >= visibleMin && modifiedIndex <= visibleMax;
        }

        bool IScrollManager.IsScrolledToEnd()
        {
            int range = View.ComputeVerticalScrollRange();
            // Example: range 1000, extent 400 and offset 600 give 1000 >= 1000, so the end is
            // reached; offset 599 is not at the end.
            return View.ComputeVerticalScrollOffset() + View.ComputeVerticalScrollExtent() >= range;
        }

        bool IScrollManager.IsScrolledToStart()
        {
            return View.ComputeVerticalScrollOffset() == 0;
        }

        object[] IScrollManager.GetVisibleItems()
        {
            var adapter = _adapter;

            if (adapter is null)
            {
                return new object[0];
            }

            // Count and ElementAt walk the sequence, so each visible item costs an enumeration up
            // to its index.
            var source = Frame.DataSource.Cast<object>();

            if (source.Count() == 0)
            {
                return new object[0];
            }

            if (!(View.GetLayoutManager() is LinearLayoutManager llm))
                throw new NotSupportedException($"{View.GetLayoutManager().GetType().Name} is not derived from LinearLayoutManager or null");

            var visibleMin = llm.FindFirstVisibleItemPosition();
            var visibleMax = llm.FindLastVisibleItemPosition();

            // Before the rows are laid out both positions are NoPosition, and nothing is visible.
            if (visibleMin == RecyclerView.NoPosition)
            {
                return new object[0];
            }

            // Both ends are inclusive: first 3, last 6 gives Range(3, 4), adapter positions 3 to
            // 6, each mapped back to a data index; header and footer rows map to -1 and give no item.
            return Enumerable.Range(visibleMin, visibleMax - visibleMin + 1).Select(adapter.ConvertVirtualToRealIndex).Where(x => x >= 0).Select(x => source.ElementAt(x)).ToArray();
        }

        // The list scrolls its content, not itself, so its ScrollY stays 0; the offset is the
        // content's.
        void IScrollManager.ScrollToOffsetAnimated(int offset, float duration)
        {
            // Scrolls by the difference from the current offset: target 500 from offset 300
            // scrolls by 200, and a smaller target gives a negative delta that scrolls up.
            View.SmoothScrollBy(0, offset - View.ComputeVerticalScrollOffset());
        }

        float IScrollManager.ScrollOffset
        {
            get
            {
                return View.ComputeVerticalScrollOffset();
            }
            set
            {
                // Example: with the current offset at 300, a value of 500.7 is truncated to 500
                // and the list scrolls by 200.
                View.ScrollBy(0, (int)value - View.ComputeVerticalScrollOffset());
            }
        }

        /// <summary>
        /// The vertical offset at which IsScrolledToEnd becomes true.
        /// </summary>
        float IScrollManager.MaxScrollOffset => View.ComputeVerticalScrollRange() - View.ComputeVerticalScrollExtent();

        private void Frame_ExtentionsChanged()
        {
            // A null result means there is no virtual-scrolling extension, and nothing is
            // subscribed.
            var virtualScrollable = Frame.AsVirtuallyScrollable();

            if (virtualScrollable != null)
            {
                SubscribeOnPropertyChanged(virtualScrollable, nameof(VirtuallyScrollableFrame.Enabled), OnVirtualScrollEnablingChanged);
                // Applies the current Enabled value at once, so paging added after binding shows.
                OnVirtualScrollEnablingChanged();
            }
        }

        private void OnVirtualScrollEnablingChanged()
        {
            // The adapter is read into a local before posting, so the posted action uses that
            // adapter even if Unbind nulls the field before it runs; with no adapter the change is
            // ignored.
            var adapter = _adapter;

            if (adapter is null)
                return;

            // The refresh and notify are posted through RunOnUIThread instead of running directly
            // in the handler.
            RunOnUIThread(() =>
            {
                adapter.Refresh();
                adapter.NotifyDataSetChanged();
            });
        }
    }
}
