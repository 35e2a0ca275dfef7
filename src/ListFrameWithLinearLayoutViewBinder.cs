/*
 * Shows an IListFrame's items as child views of a LinearLayout, with an optional header view first
 * and an optional footer view last, all created and bound through a list adapter taken from the
 * frame or a default one. Bind runs a full rebuild. That rebuild starts in ClearAllCells, which
 * removes every child and sends the cell views to per-type queues for reuse. Collection change
 * events then remove and insert single cells in place. Afterwards every cell is rebound so its
 * First, Middle, Last or Single position stays right.
 */
using Android.Views;
using Android.Widget;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace SolmeTix;

public class ListFrameWithLinearLayoutViewBinder: BindingController<LinearLayout, IListFrame>
{
    #region Private fields

    /// <summary>
    /// The frame's own adapter when it provides one, else the default; set in Bind before any cell
    /// is made.
    /// </summary>
    private IListFrameToListViewAdapter _adapter;

    /// <summary>
    /// Bound cells in source order; entry i here is child i of the layout, or child i + 1 when a
    /// header is present.
    /// </summary>
    private readonly List<CellInfo> _bindedCells = new();

    /// <summary>
    /// Unbound cells queued by item type, so a later cell of the same type reuses a view instead of
    /// creating one.
    /// </summary>
    private readonly Dictionary<string, Queue<CellInfo>> _cachedCells = new();

    private View _header;

    private View _footer;

    /// <summary>
    /// The source whose CollectionChanged is handled, kept so the handler can be removed when the
    /// source changes or on Unbind.
    /// </summary>
    private INotifyCollectionChanged _lastDataSource;

    private class CellInfo
    {
        public View View;
        public string Type;
    }

    #endregion

    #region Overrides

    protected override void Bind()
    {
        View.Focusable = true;
        View.FocusableInTouchMode = true;
        _adapter = Frame.As<IListFrameToListViewAdapter>() ?? new DefaultListFrameToListViewAdapter();
        SubscribeOnPropertyChanged(Frame, nameof(ListFrame<object>.DataSource), OnDataSourceChanged);
        OnDataSourceChanged();
    }

    #endregion

    #region Private handlers

    private void OnDataSourceChanged()
    {
        // ClearAllCells sets _header and _footer to null, so the header and footer below are the
        // newly created ones.
        ClearAllCells();
        var header = _adapter.CreateTableHeaderView();
        if (_header is null)
        {
            _header = header;
        }
        if (_header is not null && _header.Parent is null)
        {
            View.AddView(_header);
        }

        var source = Frame.DataSource;
        var collectionSource = source as INotifyCollectionChanged;
        // The subscription moves from the previous source to the new one. A source without change
        // events leaves _lastDataSource null, and then only full rebuilds update the rows.
        if (_lastDataSource is null)
        {
            if (collectionSource is not null)
            {
                collectionSource.CollectionChanged += OnCollectionChanged;
            }
            _lastDataSource = collectionSource;
        }
        else
        {
            _lastDataSource.CollectionChanged -= OnCollectionChanged;
            if (collectionSource is not null)
            {
                collectionSource.CollectionChanged += OnCollectionChanged;
            }
            _lastDataSource = collectionSource;
        }

        var i = 0;
        // The count is taken up front so each cell gets its First, Middle, Last or Single position.
        var count = source.Cast<object>().Count();
        foreach (var item in source)
        {
            GetAndBindCell(item, i++, count);
        }

        var footer = _adapter.CreateTableFooterView();
        if (_footer is null)
        {
            _footer = footer;
        }
        if (_footer is not null && _footer.Parent is null)
        {
            View.AddView(_footer);
        }
    }

    /// <summary>
    /// Takes the cell out of the bound list and the layout, unbinds its item and queues it for
    /// reuse; index must be the cell's place in _bindedCells.
    /// </summary>
    private void CleanUpCell(CellInfo cell, int index)
    {
        _bindedCells.RemoveAt(index);
        cell.View.UnbindFrame();
        View.RemoveView(cell.View);
        _cachedCells.GetOrAdd(cell.Type, type => new()).Enqueue(cell);
    }

    private void GetAndBindCell(object item, int i, int count)
    {
        // A null type is the default cell, named as the list adapters name it.
        var type = Frame.GetItemType(item) ?? "default_cell";
        var cell = GetOrCreateCell(type);
        cell.View.BindFrame(item);
        _bindedCells.Insert(i, cell);
        _adapter.BindCellView(new()
        {
            Category = "",
            Cell = cell.View,
            Item = item,
            PositionInSection = ResolvePosition(i, count)
        });
        // The header is child 0, so with a header, item 0 goes to child 1 and item 2 to child 3.
        if (_header is not null)
        {
            i += 1;
        }
        View.AddView(cell.View, i);
    }

    private CellInfo GetOrCreateCell(string type)
    {
        if (_cachedCells.TryGetValue(type, out var queue) && queue.TryDequeue(out var cached))
        {
            return cached;
        }

        var cellView = _adapter.CreateCellView(type);
        // Cells fill the cross axis and wrap along the list axis: full height in a horizontal
        // layout, full width in a vertical one.
        if (View.Orientation == Orientation.Horizontal)
        {
            cellView.LayoutParameters = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.MatchParent);
        }
        else
        {
            cellView.LayoutParameters = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
        }
        // Keeps the cell's own view state out of saved instance state, so a reused view shows only
        // what binding gives it.
        cellView.SaveEnabled = false;
        return new()
        {
            Type = type,
            View = cellView
        };
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // A Reset (such as Clear) carries no old items, so the rows are rebuilt as for a new source.
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            OnDataSourceChanged();
            return;
        }
        // The count after the change, used for every position computed below.
        var count = Frame.DataSource.Cast<object>().Count();
        if (e.OldItems is not null)
        {
            // Each removal shifts the next cell down, so all removals use OldStartingIndex;
            // removing 2 items at index 3 cleans index 3 twice. Replace and Move carry both lists,
            // so old cells go first and new ones are then inserted from NewStartingIndex.
            for (int i = 0; i < e.OldItems.Count; i++)
            {
                CleanUpCell(_bindedCells[e.OldStartingIndex], e.OldStartingIndex);
            }
        }
        if (e.NewItems is not null)
        {
            for (int i = 0; i < e.NewItems.Count; i++)
            {
                GetAndBindCell(e.NewItems[i], i + e.NewStartingIndex, count);
            }
        }
        // The cells beside a change can move between First, Middle, Last and Single.
        for (int i = 0; i < _bindedCells.Count; i++)
        {
            _adapter.BindCellView(new() { Category = "", Cell = _bindedCells[i].View, Item = Frame.GetItemAtIndex(i), PositionInSection = ResolvePosition(i, count) });
        }
    }

    private ItemPositionEnum ResolvePosition(int position, int count)
    {
        // A lone item is Single. With 3 items, positions 0, 1 and 2 give First, Middle and Last.
        if (count == 1)
        {
            return ItemPositionEnum.Single;
        }

        if (position == 0)
        {
            return ItemPositionEnum.First;
        }

        if (position == count - 1)
        {
            return ItemPositionEnum.Last;
        }

        return ItemPositionEnum.Middle;
    }

    /// <summary>
    /// Clears the rows and drops the collection subscription before the base unbinding.
    /// </summary>
    protected override void Unbind()
    {
        ClearAllCells();
        if (_lastDataSource is not null)
        {
            _lastDataSource.CollectionChanged -= OnCollectionChanged;
            _lastDataSource = null;
        }
        base.Unbind();
    }

    private void ClearAllCells()
    {
        if (_header is not null)
        {
            View.RemoveView(_header);
            _header = null;
        }
        // Always removes the last cell and re-reads the count after each removal, so every index
        // stays valid; cleared cells go to the cache for reuse.
        for (int i = _bindedCells.Count - 1; i >= 0; i = _bindedCells.Count - 1)
        {
            CleanUpCell(_bindedCells[i], i);
        }
        if (_footer is not null)
        {
            View.RemoveView(_footer);
            _footer = null;
        }
    }

    #endregion
}
