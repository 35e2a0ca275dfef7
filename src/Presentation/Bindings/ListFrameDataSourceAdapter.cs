/*
 * Flattens the items of an IListFrame into the rows of an Android ListView. Items are grouped into
 * sections by category. The rows can also include an optional table header, section header and
 * footer rows, and at the end either a table footer or a paging footer. CollectSections and then
 * CollectItems build _sections and _itemNodes. Refresh reruns both and reuses old nodes, so row
 * ids stay the same across refreshes. GetView creates or reuses a cell, binds it through the
 * IListFrameToListViewAdapter and records it in _cellsMap. A delayed pass later unbinds recorded
 * cells that are no longer attached to the ListView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Android.Views;
using System.Threading.Tasks;
using SolmeTix;
using System.Runtime.CompilerServices;
using System;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Java.Lang;

namespace SolmeTix.Presentation.Bindings
{
    public class ListFrameDataSourceAdapter : BaseAdapter<object>
    {
        /// <summary>
        /// A category and the frame indexes of its items, in frame order. Items with the same
        /// category share one section even when they are not adjacent in the frame.
        /// </summary>
        private class Section
        {
            public string Category;
            public readonly List<int> ItemIndexes = new List<int>();
        }

        /// <summary>
        /// One ListView row. Rows made up by the adapter, such as table or section headers and
        /// footers, have SourceIndex -1 and no Item.
        /// </summary>
        private class ItemNode
        {
            public long Id;
            public ItemNodeType NodeType;
            public object Item;
            public int SourceIndex;
            public Section Section;

            public bool IsRealItem
            {
                get { return SourceIndex >= 0; }
            }
        }

        /// <summary>
        /// Links a view returned by GetView to the node it shows and to the position style it was
        /// bound with. Refresh uses this to find cells whose binding has gone stale.
        /// </summary>
        private class CachedCell
        {
            public int Position;
            public ItemNode Node;
            public View Cell;
            public string CellType;
            public ItemPositionEnum ItemPositionStyle;
        }

        private enum ItemNodeType
        {
            TableHeader,
            Header,
            Item,
            Footer,
            VirtualFooter,
            TableFooter
        }

        /// <summary>
        /// Checked after the delay in ScheduleUnbindInvisibleCells and in the page-loaded callback,
        /// so no work is done once the adapter is disposed.
        /// </summary>
        private volatile bool _disposed;
        private ListView _listView;
        private List<ItemNode> _itemNodes;
        /// <summary>
        /// Maps a frame item index to its row position in _itemNodes. CollectItems fills it and
        /// Refresh clears it first.
        /// </summary>
        private Dictionary<int, int> _realToVirtualIndexesMap;
        private IListFrame _frame;
        /// <summary>
        /// Cell type names. A name's index in this list is the view type number that
        /// GetItemViewType returns. The list only grows.
        /// </summary>
        private List<string> _cellStyles;
        private IListFrameToListViewAdapter _adapter;
        private List<Section> _sections;
        private List<CachedCell> _cellsMap;
        private View _tableHeaderView;
        private View _tableFooterView;
        private View _tableVirtualFooterView;
        /// <summary>
        /// True while an unbind pass is waiting, so a burst of GetView calls schedules just one
        /// pass.
        /// </summary>
        private bool _scheduled;
        /// <summary>
        /// Set while a next page is loading. Refresh does nothing during that time.
        /// </summary>
        private bool _isWaitingNextPage;

        /// <summary>
        /// Runtime peer constructor. It sets none of the fields.
        /// </summary>
        public ListFrameDataSourceAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public ListFrameDataSourceAdapter(IListFrame frame, ListView listView)
        {
            _frame = frame;
            _listView = listView;

            // Uses the frame's own ListView adapter if it provides one, otherwise the default.
            _adapter = _frame.As<IListFrameToListViewAdapter>() ?? new DefaultListFrameToListViewAdapter();

            _sections = new List<Section>();
            _itemNodes = new List<ItemNode>();
            _cellStyles = new List<string>();
            _realToVirtualIndexesMap = new Dictionary<int, int>();
            _cellsMap = new List<CachedCell>();

            // The table header and footer views are created before CollectItems runs, because
            // CollectItems adds their rows only when the view exists.
            _tableHeaderView = _tableHeaderView ?? _adapter?.CreateTableHeaderView();
            _tableFooterView = _tableFooterView ?? _adapter?.CreateTableFooterView();
            _tableVirtualFooterView = _tableVirtualFooterView ?? _adapter?.CreateVirtualFooterView();

            // Order matters: CollectItems walks the sections that CollectSections builds.
            CollectSections();
            CollectItems();
        }

        /// <summary>
        /// Real rows return their item, table-level rows return their node type name, and section
        /// rows return their category.
        /// </summary>
        public override object this[int position]
        {
            get
            {
                var itemNode = _itemNodes[position];

                if (itemNode.IsRealItem)
                    return itemNode.Item;

                if (itemNode.Section == null)
                    return itemNode.NodeType.ToString();

                return itemNode.Section.Category;
            }
        }

        /// <summary>
        /// Uses the Dictionary indexer, so an index missing from the map throws
        /// KeyNotFoundException.
        /// </summary>
        public int ConvertRealToVirtualIndex(int realIndex)
        {
            return _realToVirtualIndexesMap[realIndex];
        }

        /// <summary>
        /// Returns -1 for header, footer and paging rows.
        /// </summary>
        public int ConvertVirtualToRealIndex(int virtualIndex)
        {
            return _itemNodes[virtualIndex].SourceIndex;
        }

        public override int Count
        {
            get { return _itemNodes.Count; }
        }

        /// <summary>
        /// Fixed ids for the single table-level rows. Section header ids count down from
        /// -900000000000001, so they would reach the table footer id only after 99,999,999 header
        /// ids.
        /// </summary>
        private static long _tableHeaderItemId = -900000000000000;
        private static long _tableFooterItemId = -900000100000000;
        private static long _tableVirtualFooterItemId = -900000100000001;

        /// <summary>
        /// Per-instance counters, decremented for each newly created section header or footer node.
        /// Reused nodes keep their ids.
        /// </summary>
        private long _headerItemIdsRangeStart = -900000000000001;
        private long _footerItemIdsRangeStart = -900000100000002;

        public override long GetItemId(int position)
        {
            return _itemNodes[position].Id;
        }

        /// <summary>
        /// A recycled convertView that is still bound to a different frame is unbound before being
        /// rebound to this row. Reaching the paging row starts loading the next page.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ScheduleUnbindInvisibleCells();

            var view = convertView ?? CreateCell(position);
            var viewFrame = view.GetBindedFrame();
            if (viewFrame != null && viewFrame != _itemNodes[position].Item)
                view.UnbindFrameAndChildren();

            BindCell(position, view);
            CacheCell(view, position);

            if (_itemNodes[position].NodeType == ItemNodeType.VirtualFooter)
                RequestNextPage();

            return view;
        }

        /// <summary>
        /// Fire and forget. The first call sets the flag and waits 100 ms, and calls made during
        /// that wait return at once. After the wait, the pass runs unless the adapter was disposed
        /// in the meantime.
        /// </summary>
        private async void ScheduleUnbindInvisibleCells()
        {
            if (_scheduled)
                return;
            _scheduled = true;

            await Task.Delay(100);

            _scheduled = false;
            if (_disposed)
                return;

            UnbindInvisibleCells();
        }

        /// <summary>
        /// Unbinds and forgets every cached cell whose view is not currently a child of the
        /// ListView. Local copies guard against the fields that Dispose sets to null.
        /// </summary>
        private void UnbindInvisibleCells()
        {
            var itemsMap = _cellsMap;
            var listView = _listView;
            if (itemsMap == null || listView == null)
                return;

            for (int i = 0; i < itemsMap.Count; i++)
            {
                var cachedCell = itemsMap.ElementAtOrDefault(i);
                if (cachedCell != null)
                {
                    var cell = cachedCell.Cell;
                    var isChild = false;
                    for (int j = 0; j < listView.ChildCount; j++)
                    {
                        var child = listView.GetChildAt(j);
                        if (child == cell)
                        {
                            isChild = true;
                            break;
                        }
                    }

                    if (!isChild)
                    {
                        cell.UnbindFrameAndChildren();
                        cachedCell.Node = null;
                        _cellsMap.RemoveAt(i);
                        // Steps back after RemoveAt so the entry that shifted into slot i is not
                        // skipped.
                        i--;
                    }
                }
            }
        }

        private CachedCell GetCachedCell(View cell)
        {
            for (int i = 0; i < _cellsMap.Count; i++)
            {
                if (_cellsMap[i].Cell == cell)
                    return _cellsMap[i];
            }

            return null;
        }

        /// <summary>
        /// Table header, table footer and paging views are single shared views and are not tracked.
        /// An existing entry for the view is updated in place with the new position and node.
        /// </summary>
        private void CacheCell(View cell, int position)
        {
            var itemNode = _itemNodes[position];

            if (itemNode.NodeType == ItemNodeType.TableHeader || itemNode.NodeType == ItemNodeType.TableFooter || itemNode.NodeType == ItemNodeType.VirtualFooter)
                return;

            var cachedCell = GetCachedCell(cell);
            if (cachedCell == null)
            {
                cachedCell = new CachedCell
                {
                    Cell = cell,
                    ItemPositionStyle = GetItemPositionStyle(_itemNodes[position]),
                    CellType = _cellStyles[GetItemViewType(position)],
                    Node = _itemNodes[position]
                };
                _cellsMap.Add(cachedCell);
            }

            cachedCell.Position = position;
            cachedCell.Node = _itemNodes[position];
            cachedCell.ItemPositionStyle = GetItemPositionStyle(cachedCell.Node);
        }

        /// <summary>
        /// Table-level views are created once, stored in fields and returned on every call. When
        /// the adapter returns null, the fallback is a View with Visibility Gone, or an
        /// indeterminate ProgressBar for the paging row.
        /// </summary>
        private View CreateCell(int position)
        {
            var node = _itemNodes[position];
            // GetItemViewType may register a new type name here.
            var type = _cellStyles[GetItemViewType(position)];

            if (node.NodeType == ItemNodeType.TableHeader)
            {
                return _tableHeaderView ?? (_tableHeaderView = _adapter.CreateTableHeaderView() ?? CreateEmptyView());
            }

            if (node.NodeType == ItemNodeType.TableFooter)
            {
                return _tableFooterView ?? (_tableFooterView = _adapter.CreateTableFooterView() ?? CreateEmptyView());
            }

            if (node.NodeType == ItemNodeType.VirtualFooter)
            {
                return _tableVirtualFooterView ?? (_tableVirtualFooterView = _adapter.CreateVirtualFooterView() ?? CreateDeafultVirtualFooterView());
            }

            if (node.NodeType == ItemNodeType.Header)
            {
                return _adapter.CreateSectionHeaderView(node.Section.Category) ?? CreateEmptyView();
            }

            if (node.NodeType == ItemNodeType.Footer)
            {
                return _adapter.CreateSectionFooterView(node.Section.Category) ?? CreateEmptyView();
            }

            return _adapter.CreateCellView(type) ?? CreateEmptyView();
        }

        private View CreateEmptyView()
        {
            return new View(_listView.Context) { Visibility = ViewStates.Gone };
        }

        private View CreateDeafultVirtualFooterView()
        {
            return new ProgressBar(_listView.Context)
                { Indeterminate = true};
        }
        /// <summary>
        /// The adapter binds first. The generic Bind is applied to the category or item only if the
        /// adapter left the view unbound. Table-level rows are never bound.
        /// </summary>
        private void BindCell(int position, View cell)
        {
            var node = _itemNodes[position];

            if (node.NodeType == ItemNodeType.TableHeader || node.NodeType == ItemNodeType.TableFooter || node.NodeType == ItemNodeType.VirtualFooter)
                return;

            if (node.NodeType == ItemNodeType.Header)
            {
                _adapter.BindSectionHeaderView(cell, node.Section.Category);
                if (!cell.IsViewBinded())
                {
                    cell.Bind(node.Section.Category);
                }
                return;
            }

            if (node.NodeType == ItemNodeType.Footer)
            {
                _adapter.BindSectionFooterView(cell, node.Section.Category);
                if (!cell.IsViewBinded())
                {
                    cell.Bind(node.Section.Category);
                }
                return;
            }

            var itemCell = node.Item;
            var section = node.Section;

            _adapter.BindCellView(new CellBindingArgs
            {
                Item = itemCell,
                Cell = cell,
                PositionInSection = GetItemPositionStyle(node),
                Category = section.Category
            });
            if (!cell.IsViewBinded())
            {
                cell.Bind(itemCell);
            }
        }

        /// <summary>
        /// Example: for a section with items at frame indexes [2,5,7], index 2 gives First, 7 gives
        /// Last and 5 gives None. A one-item section gives Single, and a row without a section
        /// gives None.
        /// </summary>
        private ItemPositionEnum GetItemPositionStyle(ItemNode itemNode)
        {
            var section = itemNode.Section;
            if (section == null)
                return ItemPositionEnum.None;

            if (section.ItemIndexes.Count == 1)
                return ItemPositionEnum.Single;

            if (section.ItemIndexes[0] == itemNode.SourceIndex)
                return ItemPositionEnum.First;

            if (section.ItemIndexes[section.ItemIndexes.Count - 1] == itemNode.SourceIndex)
                return ItemPositionEnum.Last;

            return ItemPositionEnum.None;
        }
        /// <summary>
        /// Builds a type name from the row kind. Section names include the category, so each
        /// category gets its own header and footer type. Item names come from frame.GetItemType, or
        /// "default_cell". A name not seen before is appended, so first-seen order fixes the
        /// numbers: "_table_header" first gives 0, then "_section_header_A" gives 1.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var itemNode = _itemNodes[position];

            string type;
            if (itemNode.NodeType == ItemNodeType.TableHeader)
                type = "_table_header";
            else if (itemNode.NodeType == ItemNodeType.TableFooter)
                type = "_table_footer";
            else if (itemNode.NodeType == ItemNodeType.VirtualFooter)
                type = "_virtual_footer";
            else if (itemNode.NodeType == ItemNodeType.Header)
                type = "_section_header_{0}".FormatWith(itemNode.Section.Category ?? "NULL");
            else if (itemNode.NodeType == ItemNodeType.Footer)
                type = "_section_footer_{0}".FormatWith(itemNode.Section.Category ?? "NULL");
            else
                type = _frame.GetItemType(itemNode.Item) ?? "default_cell";

            var styleIndex = _cellStyles.IndexOf(type);
            if (styleIndex >= 0)
                return styleIndex;

            _cellStyles.Add(type);
            return _cellStyles.Count - 1;
        }

        /// <summary>
        /// ListView requires every GetItemViewType result to be below this count, so at most 500
        /// distinct type names can be used.
        /// </summary>
        public override int ViewTypeCount
        {
            get { return 500; }
        }

        /// <summary>
        /// Ids come from ItemNode.Id, which CollectItems keeps across refreshes by reusing nodes.
        /// </summary>
        public override bool HasStableIds
        {
            get { return true; }
        }

        /// <summary>
        /// Made-up rows cannot be clicked. Items that are IFrame follow IsEnabled(), and any other
        /// item is enabled.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            if (!_itemNodes[position].IsRealItem)
                return false;

            var frame = _itemNodes[position].Item as IFrame;
            return frame == null || frame.IsEnabled();
        }

        public override bool AreAllItemsEnabled()
        {
            return false;
        }

        /// <summary>
        /// Rebuilds _sections in order of each category's first appearance. Categories A,B,A give A
        /// [0,2] and B [1]. A Section object left from the last build is reused for the same
        /// category, so CollectItems can find that section's old header and footer nodes by
        /// reference. A null category is keyed as "NULL" in the map.
        /// </summary>
        private void CollectSections()
        {
            if (_disposed)
                return;

            var sections = _sections;
            if (sections == null)
                return;

            var sectionsMap = new Dictionary<string, Section>();
            var oldSections = new List<Section>(sections);

            for (int i = 0; i < sections.Count; i++)
            {
                sections[i].ItemIndexes.Clear();
            }
            sections.Clear();

            var frame = _frame;
            if (frame == null)
                return;
            for (int i = 0; i < frame.ItemsCount; i++)
            {
                var itemCategory = frame.GetItemCategory(frame.GetItemAtIndex(i));
                var section = sectionsMap.GetOrDefault(itemCategory ?? "NULL");
                if (section == null)
                {
                    section = oldSections.FirstOrDefault(x => x.Category == itemCategory);
                    if (section == null)
                    {
                        section = new Section { Category = itemCategory};
                    }
                    
                    sections.Add(section);
                    sectionsMap[itemCategory ?? "NULL"] = section;
                }

                section.ItemIndexes.Add(i);
            }
        }

        /// <summary>
        /// Lays out rows in this order: table header if its view exists, then for each section a
        /// header (only for a non-null category), its items and a footer, then a table footer or
        /// the paging row. Example: with a header view and one section A holding items 0 and 2, the
        /// rows are TableHeader, Header A, item 0, item 2, Footer A, and the map becomes {0:2,
        /// 2:3}.
        /// </summary>
        private void CollectItems()
        {
            if (_disposed)
                return;

            var items = _itemNodes;

            if (items == null)
                return;

            var frame = _frame;
            if (frame == null)
                return;

            // Nodes from the previous layout. Reusing them keeps row ids and CachedCell.Node
            // references valid.
            var oldNodes = new List<ItemNode>(items);

            _itemNodes.Clear();
            if (_tableHeaderView != null)
            {
                var tableHeaderNode = oldNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.TableHeader);
                if (tableHeaderNode == null)
                {
                    tableHeaderNode = new ItemNode
                    {
                        NodeType = ItemNodeType.TableHeader,
                        SourceIndex = -1,
                        Section = null,
                        Id = _tableHeaderItemId
                    };
                }
                items.Add(tableHeaderNode);
            }
            for (int i = 0; i < _sections.Count; i++)
            {
                var section = _sections[i];

                if (section.Category != null)
                {
                    var sectionNode = oldNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.Header && x.Section == section);
                    if (sectionNode == null)
                    {
                        sectionNode = new ItemNode
                        {
                            NodeType = ItemNodeType.Header,
                            SourceIndex = -1,
                            Section = section,
                            Id = _headerItemIdsRangeStart--
                        };
                    }
                    items.Add(sectionNode);
                }

                var realToVirtualMap = _realToVirtualIndexesMap;

                if (realToVirtualMap == null)
                    return;

                for (int j = 0; j < section.ItemIndexes.Count; j++)
                {
                    var item = frame.GetItemAtIndex(section.ItemIndexes[j]);
                    // Matched by reference. A node found again gets its SourceIndex and Section
                    // updated, as its category may have changed.
                    var itemNode = oldNodes.FirstOrDefault(x => x.Item == item);
                    if (itemNode == null)
                    {
                        itemNode = new ItemNode
                        {
                            Item = item,
                            NodeType = ItemNodeType.Item,
                            Section = section,
                            Id = frame.GetItemId(item)
                        };
                    }
                    itemNode.SourceIndex = section.ItemIndexes[j];
                    itemNode.Section = section;
                    items.Add(itemNode);

                    // items.Count - 1 is the row index of the node just added.
                    realToVirtualMap[section.ItemIndexes[j]] = items.Count - 1;
                }

                if (section.Category != null)
                {
                    var sectionNode = oldNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.Footer && x.Section == section);
                    if (sectionNode == null)
                    {
                        sectionNode = new ItemNode
                        {
                            NodeType = ItemNodeType.Footer,
                            SourceIndex = -1,
                            Section = section,
                            Id = _footerItemIdsRangeStart--
                        };
                    }
                    items.Add(sectionNode);
                }
            }

            // When virtual scrolling is enabled, the table footer is replaced by the paging row.
            // That row is always a new node with the same fixed id, added even if no paging view
            // exists yet, because CreateCell makes one when needed.
            var vs = frame.AsVirtuallyScrollable();
            if (vs == null || !vs.Enabled)
            {
                if (_tableFooterView != null)
                {
                    var tableFooterNode = oldNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.TableFooter);
                    if (tableFooterNode == null)
                    {
                        tableFooterNode = new ItemNode
                        {
                            NodeType = ItemNodeType.TableFooter,
                            SourceIndex = -1,
                            Section = null,
                            Id = _tableFooterItemId
                        };
                    }
                    items.Add(tableFooterNode);
                }
            }
            else
            {
                items.Add(new ItemNode
                {
                    NodeType = ItemNodeType.VirtualFooter,
                    SourceIndex = -1,
                    Section = null,
                    Id = _tableVirtualFooterItemId
                });
            }
        }

        /// <summary>
        /// Rebuilds the rows, then reconciles cached cells. A cell whose node is gone is dropped
        /// and unbound. A cell whose position style changed, for example a Last item that is now in
        /// the middle, is dropped and unbound so the next GetView binds it again. This method does
        /// not call NotifyDataSetChanged itself.
        /// </summary>
        public virtual void Refresh()
        {
            if (_isWaitingNextPage || _disposed)
                return;

            _realToVirtualIndexesMap.Clear();
            _tableHeaderView = _tableHeaderView ?? _adapter?.CreateTableHeaderView();
            _tableFooterView = _tableFooterView ?? _adapter?.CreateTableFooterView();
            _tableVirtualFooterView = _tableVirtualFooterView ?? _adapter?.CreateVirtualFooterView();
            CollectSections();
            CollectItems();

            var itemsMap = _cellsMap;
            var itemNodes = _itemNodes;

            if (itemsMap == null || itemNodes == null)
                return;

            for (int i = 0; i < _cellsMap.Count; i++)
            {
                var cachedCell = itemsMap.ElementAtOrDefault(i);
                if (cachedCell != null)
                {
                    var node = cachedCell.Node;
                    if (node != null)
                    {
                        var newPos = itemNodes.IndexOf(node);
                        if (newPos < 0)
                        {
                            itemsMap.Remove(cachedCell);
                            i--;
                            var cell = cachedCell.Cell;
                            if (cell == null)
                                continue;
                            cell.UnbindFrameAndChildren();
                        }
                        else
                        {
                            cachedCell.Position = newPos;
                            if (GetItemPositionStyle(node) != cachedCell.ItemPositionStyle)
                            {
                                itemsMap.Remove(cachedCell);
                                i--;
                                var cell = cachedCell.Cell;
                                if (cell == null)
                                    continue;
                                cell.UnbindFrameAndChildren();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called each time the paging row is shown, but only one request can be outstanding. When
        /// the page arrives, the handler unsubscribes itself, clears the flag, refreshes and
        /// notifies the ListView.
        /// </summary>
        private void RequestNextPage()
        {
            if (_disposed)
                return;

            var virtualScrollable = _frame.AsVirtuallyScrollable();
            if (virtualScrollable == null || !virtualScrollable.Enabled)
                return;

            if (_isWaitingNextPage)
                return;
            _isWaitingNextPage = true;
            // Assigned null first so the lambda can refer to itself when unsubscribing.
            Action<bool> complete = null;
            complete = hasNewRows =>
            {
                virtualScrollable.NextPageLoaded -= complete;
                _isWaitingNextPage = false;
                if (_disposed)
                    return;
                Refresh();
                NotifyDataSetChanged();
            };

            virtualScrollable.NextPageLoaded += complete;
            virtualScrollable.RequestNextPage();
        }

        /// <summary>
        /// Sets _disposed first so a pending unbind pass or page callback does nothing. Then it
        /// unbinds the cached cells and the table views and drops its references.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _disposed = true;
                for (int i = 0; i < _cellsMap.Count; i++)
                {
                    _cellsMap[i].Cell.UnbindFrameAndChildren();
                }

                if (_tableHeaderView != null)
                {
                    _tableHeaderView.UnbindFrameAndChildren();
                    _tableHeaderView = null;
                }

                if (_tableFooterView != null)
                {
                    _tableFooterView.UnbindFrameAndChildren();
                    _tableFooterView = null;
                }
                _listView = null;
                _cellsMap = null;
                _frame = null;
                _cellStyles = null;
                _adapter = null;
                _itemNodes = null;
                _sections = null;
            }
        }
    }
}
