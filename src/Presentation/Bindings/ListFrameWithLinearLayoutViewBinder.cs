/*
 * Renders a list frame's DataSource as child views of a LinearLayout, with an optional table
 * header, one cell per item and an optional footer. Cells come from the frame's adapter, or from
 * the default one. Each cell is bound to its item through BindFrame and BindCellView, and on
 * removal it is unbound and queued by item type for reuse. A new DataSource rebuilds every cell,
 * while CollectionChanged events from the source are applied one change at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SolmeTix.Presentation.Bindings
{
    public class ListFrameWithLinearLayoutViewBinder : BindingController<LinearLayout, IListFrame>
    {
        /// <summary>
        /// Kept in data source order: entry i is the cell for item i, which is also child i of the
        /// layout, or child i+1 when a header exists.
        /// </summary>
        private readonly List<CellInfo> _bindedCells = new List<CellInfo>();
        /// <summary>
        /// Detached cells waiting for reuse, one queue per item type.
        /// </summary>
        private readonly Dictionary<string, Queue<CellInfo>> _cachedCells = new Dictionary<string, Queue<CellInfo>>();

        private IListFrameToListViewAdapter _adapter;
        private View _header;
        private View _footer;
        private INotifyCollectionChanged _lastDataSource;

        protected override void Bind()
        {
            // The adapter is resolved once per Bind and kept for every later change.
            _adapter = Frame.As<IListFrameToListViewAdapter>() ?? new DefaultListFrameToListViewAdapter();
            SubscribeOnPropertyChanged(Frame, nameof(IListFrame.DataSource), OnDataSourceChanged);
            OnDataSourceChanged();
        }

        private void OnDataSourceChanged()
        {
            // Cleared first, so the header and footer added below stay.
            ClearAllCells();
            var header = _adapter.CreateTableHeaderView();
            // ClearAllCells has just set _header to null, so a header is created anew on each data
            // source change.
            _header = _header ?? header;

            // The Parent check avoids adding a view that is already attached, which Android
            // rejects.
            if (_header != null && _header.Parent == null)
            {
                View.AddView(_header);
            }

            var dataSource = Frame.DataSource;

            var collectionChanged = dataSource as INotifyCollectionChanged;

            if (_lastDataSource == null)
            {
                if (collectionChanged != null)
                    collectionChanged.CollectionChanged += OnCollectionChanged;
                _lastDataSource = collectionChanged;
            }
            else
            {
                // A Reset passes the same source through here, and unsubscribing first keeps it to
                // one handler. A source without CollectionChanged leaves _lastDataSource null, and
                // then only a DataSource change updates the cells.
                _lastDataSource.CollectionChanged -= OnCollectionChanged;
                if (collectionChanged != null)
                    collectionChanged.CollectionChanged += OnCollectionChanged;
                _lastDataSource = collectionChanged;
            }

            var index = 0;
            // The source is enumerated once just for the count, because ResolvePosition needs it
            // to mark the last item. DataSource must not be null here.
            var count = dataSource.Cast<object>().Count();
            foreach (var item in dataSource)
            {
                GetAndBindCell(item, index++, count);
            }

            var footer = _adapter.CreateTableFooterView();
            _footer = _footer ?? footer;

            if (_footer != null && _footer.Parent == null)
            {
                View.AddView(_footer);
            }
        }

        /// <summary>
        /// The caller passes the cell's index in _bindedCells; the cell is unbound and detached,
        /// but kept for reuse.
        /// </summary>
        private void CleanUpCell(CellInfo cell, int index)
        {
            _bindedCells.RemoveAt(index);
            cell.View.UnbindFrame();
            View.RemoveView(cell.View);
            // The queue for a type is created the first time a cell of that type is released.
            _cachedCells.GetOrAdd(cell.Type, type => new Queue<CellInfo>()).Enqueue(cell);
        }

        private void GetAndBindCell(object item, int i, int count)
        {
            // A null type is the default cell, as a dictionary key cannot be null.
            var type = Frame.GetItemType(item) ?? "default_cell";
            var cellInfo = GetOrCreateCell(type);
            cellInfo.View.BindFrame(item);
            // Inserting at i shifts later entries up, matching an insertion at i in the data
            // source.
            _bindedCells.Insert(i, cellInfo);
            _adapter.BindCellView(new CellBindingArgs
            {
                Category = "",
                Cell = cellInfo.View,
                Item = item,
                PositionInSection = ResolvePosition(i, count)
            });
            // Example: with a header, item 2 goes to child index 3, after the header and cells 0
            // and 1.
            if (_header != null)
                i += 1;
            View.AddView(cellInfo.View, i);
        }

        private CellInfo GetOrCreateCell(string type)
        {
            // A released cell of the same type is reused before a new one is created.
            if (_cachedCells.TryGetValue(type, out var cells))
            {
                if (cells.TryDequeue(out var cell))
                {
                    return cell;
                }
            }

            var view = _adapter.CreateCellView(type);

            // Each cell fills the layout's width and takes its own content height.
            view.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            // Turns off saving of this cell view's own instance state.
            view.SaveEnabled = false;

            return new CellInfo { Type = type, View = view };
        }

        /// <summary>
        /// Removals are applied before insertions. Removing always at OldStartingIndex works
        /// because each removal shifts the following cells down. A Reset (such as Clear) carries
        /// no items, so the cells are rebuilt as for a new source.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                OnDataSourceChanged();
                return;
            }

            // The count after the change, so the positions below describe the new list.
            var totalCount = Frame.DataSource.Cast<object>().Count();

            // A Replace or Move carries both lists, so it becomes a removal followed by an
            // insertion.
            if (e.OldItems != null)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    CleanUpCell(_bindedCells[e.OldStartingIndex], e.OldStartingIndex);
                }
            }

            if (e.NewItems != null)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    // New items keep their order: adding two items at index 3 places them at
                    // positions 3 and 4.
                    GetAndBindCell(e.NewItems[i], i + e.NewStartingIndex, totalCount);
                }
            }

            // The cells beside a change can move between Start, Middle, End and Single.
            for (int i = 0; i < _bindedCells.Count; i++)
            {
                // Every cell is rebound, not only the changed ones, so each change costs time in
                // proportion to the list length.
                _adapter.BindCellView(new CellBindingArgs { Category = "", Cell = _bindedCells[i].View, Item = Frame.GetItemAtIndex(i), PositionInSection = ResolvePosition(i, totalCount) });
            }
        }

        private ItemPositionEnum ResolvePosition(int position, int count)
        {
            // Example: count 1 gives Single; count 3 gives Start, Middle and End for positions 0,
            // 1 and 2.
            if (count == 1)
                return ItemPositionEnum.Single;

            if (position == 0)
                return ItemPositionEnum.Start;

            if (position == count - 1)
                return ItemPositionEnum.End;

            return ItemPositionEnum.Middle;
        }

        /// <summary>
        /// Releases every cell and stops listening to the current source, so a later Bind starts
        /// empty.
        /// </summary>
        protected override void Unbind()
        {
            ClearAllCells();
            if (_lastDataSource != null)
            {
                _lastDataSource.CollectionChanged -= OnCollectionChanged;
                _lastDataSource = null;
            }
            base.Unbind();
        }

        private void ClearAllCells()
        {
            if (_header != null)
            {
                View.RemoveView(_header);
                _header = null;
            }

            // The index is recomputed after each removal, so every step removes the current last
            // entry.
            for (var i = _bindedCells.Count - 1; i >= 0; i = _bindedCells.Count - 1)
            {
                CleanUpCell(_bindedCells[i], i);
            }

            if (_footer != null)
            {
                View.RemoveView(_footer);
                _footer = null;
            }
        }

        private class CellInfo
        {
            public View View;
            public string Type;
        }
    }



}
