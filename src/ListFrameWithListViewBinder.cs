/*
 * Binds an IListFrame to an AbsListView through a ListFrameAbsListViewAdapter and keeps the view's
 * checked rows in step with the frame's SelectedItemsIndexes. The adapter works in view positions,
 * which ConvertRealToVirtualIndex and ConvertVirtualToRealIndex translate to and from source
 * indexes, so the selection, click and scroll paths convert through it. Collection and data source
 * changes reload the adapter. A selection sync asked for while a reload is pending waits and runs
 * after that reload. The binder also registers itself on the frame as an IScrollManager and
 * refreshes the adapter when a virtually scrollable extension is turned on or off.
 */
using System;
using System.Collections;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Java.Lang;
using System.Linq;

namespace SolmeTix;

public class ListFrameWithListViewBinder : BindingController<AbsListView, IListFrame>, IScrollManager
{
    #region Private fields

    /// <summary>
    /// Shared result for a view with no check state, so no new array is made each time.
    /// </summary>
    private static readonly int[] _emptyArray = new int[0];

    /// <summary>
    /// Set while a selection sync runs. It stays true only when the sync returned early for a
    /// pending reload, which makes ReloadViewData run the sync again.
    /// </summary>
    private bool _updateItemsPosition;
    private ListFrameAbsListViewAdapter _adapter;
    private INotifyCollectionChanged _lastDataSource;
    /// <summary>
    /// Set just before a reload caused by a collection change and cleared at the start of
    /// ReloadViewData.
    /// </summary>
    private volatile bool _refreshSheduled;

    #endregion

    #region Overrides

    /// <summary>
    /// Binding is skipped when the view already has an adapter.
    /// </summary>
    protected override bool CanBind => View.Adapter is null;

    protected override void Bind()
    {
        View.ItemClick += OnListViewItemClick;
        View.Adapter = _adapter = new ListFrameAbsListViewAdapter(Frame, View);
        SubscribeOnDataSourceCollectionChanged();
        Frame.PropertyChanged += OnFramePropertyChanged;
        // Applies the frame's current selection once the adapter is in place.
        UpdateSelectedItemPositions();
        Frame.ExtendBy((IScrollManager)this);
        Frame.ExtentionsChanged += Frame_ExtentionsChanged;
        // Called at once so an extension added before Bind is also picked up.
        Frame_ExtentionsChanged();
    }

    protected override void Unbind()
    {
        Frame.ExtentionsChanged -= Frame_ExtentionsChanged;
        Frame.PropertyChanged -= OnFramePropertyChanged;
        View.ItemClick -= OnListViewItemClick;
        // The adapter is detached from the view before it is disposed.
        View.Adapter = null;
        if (_adapter is not null)
        {
            _adapter.Dispose();
            _adapter = null;
        }

        if (_lastDataSource is not null)
        {
            _lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
            _lastDataSource = null;
        }
        base.Unbind();
    }

    #endregion

    #region Private handlers

    private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(IDataSourceProvider.DataSource))
        {
            OnDataSourceChanged();
        }

        if (args.PropertyName == nameof(ISelectableItemsFrame.SelectedItemsIndexes))
        {
            UpdateSelectedItemPositions();
        }
    }

    private void SubscribeOnDataSourceCollectionChanged()
    {
        if (_lastDataSource is not null)
        {
            _lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
        }

        _lastDataSource = Frame.DataSource as INotifyCollectionChanged;
        if (_lastDataSource is null)
        {
            return;
        }

        _lastDataSource.CollectionChanged += OnDataSourceCollectionChanged;
    }

    private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        // A notification that arrives while a reload is already about to start is dropped, since
        // that reload reads the source afterwards.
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

    private void OnDataSourceChanged()
    {
        // Resubscribes first so that changes in the new source reach
        // OnDataSourceCollectionChanged.
        SubscribeOnDataSourceCollectionChanged();
        ReloadViewData();
    }

    private void ReloadViewData()
    {
        _refreshSheduled = false;
        // No reload happens once the binder is unbound or before the adapter exists.
        if (!IsBinded)
        {
            return;
        }

        if (_adapter is not { } adapter)
        {
            return;
        }

        // Refresh lets the adapter read the source again before the view is told to requery it.
        adapter.Refresh();
        adapter.NotifyDataSetChanged();
        if (_updateItemsPosition)
        {
            UpdateSelectedItemPositions();
        }
    }

    private void UpdateSelectedItemPositions()
    {
        _updateItemsPosition = true;
        if (_refreshSheduled)
        {
            return;
        }

        // Every row checked now is unchecked, then each frame index is checked, so the view ends
        // with exactly the frame's selection, all in view positions.
        var currentSelection = ConvertCheckedPositions();
        var adapter = _adapter;
        List<int> indexes = new List<int>();
        
        currentSelection.Foreach(position =>
        {
            for (var i = 0; i < Frame.SelectedItemsIndexes.Length; i++)
            {
                if (Frame.SelectedItemsIndexes[i] == position)
                {
                    break;
                }
            }

            var index = position;
            if (adapter is not null)
            {
                index = adapter.ConvertRealToVirtualIndex(index);
            }

            indexes.Add(index);
        });

        indexes.ForEach(index => View.SetItemChecked(index, false));

        indexes.Clear();
        Frame.SelectedItemsIndexes.Foreach(position =>
        {
            var index = position;
            if (adapter is not null)
            {
                index = adapter.ConvertRealToVirtualIndex(index);
            }

            indexes.Add(index);
        });
        indexes.ForEach(index => View.SetItemChecked(index, true));
        _updateItemsPosition = false;
    }

    private void OnListViewItemClick(object sender, AdapterView.ItemClickEventArgs args)
    {
        // The click position is a view position. Converting it gives the source index, and header,
        // footer or out-of-range rows are ignored.
        var index = args.Position;
        var adapter = _adapter;
        if (adapter is not null)
        {
            index = adapter.ConvertVirtualToRealIndex(index);
        }

        if (index < 0 || index >= Frame.ItemsCount)
        {
            return;
        }

        var item = Frame.GetItemAtIndex(index);
        // The view has already updated its checked rows for this click, so the frame's selection
        // is read back from them before ItemClick is raised.
        Frame.SelectedItemsIndexes = ConvertCheckedPositions();
        Frame.ItemClick(item);
    }

    /// <summary>
    /// Returns the checked keys of CheckedItemPositions as frame indexes; a row the user unchecked
    /// stays there with false and is left out. The array is empty when the view keeps no check
    /// state.
    /// </summary>
    private int[] ConvertCheckedPositions()
        => View.CheckedItemPositions is null ? _emptyArray : new int[View.CheckedItemPositions.Size()]
            .Apply(positions =>
            {
                if (View.CheckedItemPositions is not null)
                {
                    var adapter = _adapter;
                    for (int i = 0; i < positions.Length; i++)
                    {
                        if (!View.CheckedItemPositions.ValueAt(i))
                        {
                            // -1 marks the slot for the Where below, which drops it along with any
                            // negative converted index.
                            positions[i] = -1;
                            continue;
                        }

                        var realPosition = View.CheckedItemPositions.KeyAt(i);
                        if (adapter is not null)
                        {
                            realPosition = adapter.ConvertVirtualToRealIndex(realPosition);
                        }

                        positions[i] = realPosition;
                    }
                }
            })
            .Where(position => position >= 0)
            .ToArray();

    #endregion

    #region Implements IScrollManager

    void IScrollManager.ScrollToItem(object item, ScrollPosition position, bool animated)
    {
        if (_adapter is not { } adapter)
        {
            return;
        }
        var index = Frame.IndexOf(item);
        // -1 means the item is not in the source, so nothing scrolls.
        if (index == -1)
        {
            return;
        }

        var virtualIndex = adapter.ConvertRealToVirtualIndex(index);
        if (animated)
        {
            // The offset is where the row's top ends, from the view's top; rows are taken to be
            // as tall as the first one on screen.
            var rowHeight = View.GetChildAt(0)?.Height ?? 0;
            // Top only brings the row into view, while AtTop puts its top at the view's top. With
            // MeasuredHeight 1000 and rowHeight 100, CenteredVertically uses offset 450 and Bottom
            // uses 900.
            switch (position)
            {
                case ScrollPosition.Top:
                    View.SmoothScrollToPosition(virtualIndex);
                    break;
                case ScrollPosition.AtTop:
                    View.SmoothScrollToPositionFromTop(virtualIndex, 0);
                    break;
                case ScrollPosition.CenteredVertically:
                    View.SmoothScrollToPositionFromTop(virtualIndex, (View.MeasuredHeight - rowHeight) / 2);
                    break;
                case ScrollPosition.Bottom:
                    View.SmoothScrollToPositionFromTop(virtualIndex, View.MeasuredHeight - rowHeight);
                    break;
                default:
                    View.SmoothScrollToPosition(virtualIndex);
                    break;
            }
        }
        else
        {
            // Without animation the list jumps straight to the row.
            View.SetSelection(virtualIndex);
        }
    }

    void IScrollManager.ScrollToItem(int index, ScrollPosition position, bool animated)
    {
        // Only reversal is applied here, not the adapter's index conversion. With Count 10, index
        // 3 becomes 6.
        if (_adapter.ShouldReverseIndex)
        {
            index = _adapter.Count - 1 - index;
        }

        if (animated)
        {
            // The offset is where the row's top ends, from the view's top; rows are taken to be
            // as tall as the first one on screen.
            var rowHeight = View.GetChildAt(0)?.Height ?? 0;
            // Same offsets as the item overload. With no child on screen rowHeight is 0, so Bottom
            // uses the full MeasuredHeight.
            switch (position)
            {
                case ScrollPosition.Top:
                    View.SmoothScrollToPosition(index);
                    break;
                case ScrollPosition.AtTop:
                    View.SmoothScrollToPositionFromTop(index, 0);
                    break;
                case ScrollPosition.CenteredVertically:
                    View.SmoothScrollToPositionFromTop(index, (View.MeasuredHeight - rowHeight) / 2);
                    break;
                case ScrollPosition.Bottom:
                    View.SmoothScrollToPositionFromTop(index, View.MeasuredHeight - rowHeight);
                    break;
                default:
                    View.SmoothScrollToPosition(index);
                    break;
            }
        }
        else
        {
            View.SetSelection(index);
        }
    }

    bool IScrollManager.IsItemVisible(object item)
    {
        if (_adapter is not { } adapter)
        {
            return false;
        }

        var index = Frame.IndexOf(item);
        if (index == -1)
        {
            return false;
        }

        var virtualIndex = adapter.ConvertRealToVirtualIndex(index);
        var first = View.FirstVisiblePosition;
        var last = View.LastVisiblePosition;
        // Visible means the row's view position lies between the first and last visible positions,
        // both inclusive.
        return virtualIndex >= first && virtualIndex <= last;
    }

    /// <summary>
    /// Compares a view position with the item count, so with 10 items it is true only when position
    /// 10 is the last one visible.
    /// </summary>
    bool IScrollManager.IsScrolledToEnd() => View.LastVisiblePosition == Frame.DataSource.Cast<object>().Count();

    /// <summary>
    /// True when view position 0 is the first visible row.
    /// </summary>
    bool IScrollManager.IsScrolledToStart() => View.FirstVisiblePosition == 0;

    object[] IScrollManager.GetVisibleItems()
    {
        if (_adapter is not { } adapter)
        {
            return Array.Empty<object>();
        }

        // The source is copied into an array so that visible items can be picked by index.
        var castedSource = Frame.DataSource.Cast<object>().ToArray();
        if (!castedSource.Any())
        {
            return Array.Empty<object>();
        }

        var first = View.FirstVisiblePosition;
        var last = View.LastVisiblePosition;
        // Each visible view position is mapped back to a source item through the adapter; header
        // and footer rows map to -1 and give no item.
        return Enumerable.Range(first, last - first + 1)
            .Select(adapter.ConvertVirtualToRealIndex)
            .Where(index => index >= 0)
            .Select(index => castedSource[index])
            .ToArray();
    }

    /// <summary>
    /// Scrolls by the distance from the current ScrollY, with the duration turned from seconds into
    /// milliseconds; offset 500 from ScrollY 200 over 0.25 gives 300 pixels in 250 ms.
    /// </summary>
    void IScrollManager.ScrollToOffsetAnimated(int offset, float duration)
        => View.SmoothScrollBy(offset - View.ScrollY, (int)(duration * 1000));

    float IScrollManager.ScrollOffset
    {
        get => View.ScrollY;
        // The setter truncates, so 12.9 becomes 12.
        set => View.ScrollY = (int)value;
    }

    float IScrollManager.MaxScrollOffset
    {
        get
        {
            // Only a ListView gives a value, its MaxScrollAmount; any other AbsListView throws.
            if (View is ListView listView)
            {
                return listView.MaxScrollAmount;
            }

            throw new NotSupportedException($"{View.GetType().Name} does not support MaxScrollOffset implementation");
        }
    }

    #endregion

    #region Virttually scroll

    private void Frame_ExtentionsChanged()
    {
        // Only a frame with a virtually scrollable extension is watched. Both its current state
        // and later Enabled changes refresh the adapter.
        if (Frame.AsVirtuallyScrollable() is { } virtualScrollable)
        {
            SubscribeOnPropertyChanged(virtualScrollable, nameof(VirtuallyScrollableFrame.Enabled), OnVirtualScrollEnablingChanged);
            OnVirtualScrollEnablingChanged();
        }
    }

    private void OnVirtualScrollEnablingChanged()
    {
        var adapter = _adapter;
        if (adapter is null)
        {
            return;
        }

        // Runs the same Refresh and NotifyDataSetChanged pair as ReloadViewData, but through
        // RunOnUIThread so the view is notified on the UI thread.
        RunOnUIThread(() =>
        {
            adapter.Refresh();
            adapter.NotifyDataSetChanged();
        });
    }

    #endregion
}
