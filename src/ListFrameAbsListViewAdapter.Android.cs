/*
 * Turns a list frame's items into the flat row list that an Android AbsListView shows. It adds an
 * optional table header, a header and footer for each section with a non-null category, and either
 * a table footer or a loading row for paging. CollectSections groups frame indexes by category,
 * then CollectItems builds row nodes from those groups, reusing old Section and ItemNode objects
 * so row ids survive refreshes. GetView creates or recycles a view, binds it, records it in a cell
 * cache and debounces a sweep that unbinds cached views no longer on screen. Showing the loading
 * row requests the next page, after which Refresh and NotifyDataSetChanged rebuild the rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Boolean = System.Boolean;
using IDictionary = System.Collections.IDictionary;
using Math = System.Math;

namespace SolmeTix
{
    /// <summary>
    /// Positions seen by the list view are indexes into _itemNodes, so every override here resolves
    /// a position through GetItemNode, which throws for a position outside the current node list.
    /// </summary>
    public class ListFrameAbsListViewAdapter : BaseAdapter<Object>
    {
        /// <summary>
        /// Fixed negative ids for the single table header, table footer and loading row nodes, so
        /// they keep the same id across refreshes.
        /// </summary>
        private static long _tableHeaderItemId = -900000000000000;
        private static long _tableFooterItemId = -900000100000000;
        private static long _tableVirtualFooterItemId = -900000100000001;


        /// <summary>
        /// Set by Dispose and checked by the delayed sweep, the page callback and the collect
        /// methods, so that work finishing after disposal does nothing.
        /// </summary>
        private volatile Boolean _disposed;
        private AbsListView _listView;
        private List<ItemNode> _itemNodes;
        /// <summary>
        /// Filled by CollectItems and cleared at the start of Refresh, so it only holds frame
        /// indexes that belong to the latest rebuild.
        /// </summary>
        private Dictionary<int, int> _realToVirtualIndexesMap; // Key - real index; value - virtual

        private IListFrame _frame;
        /// <summary>
        /// Style strings whose list index is the view type number returned by GetItemViewType.
        /// Entries are only appended, so a style keeps its number for the adapter's life.
        /// </summary>
        private List<String> _cellStyles;
        private IListFrameToListViewAdapter _adapter;
        private List<Section> _sections;
        /// <summary>
        /// Views handed out by GetView for section headers, footers and items, each with the node
        /// and position style it was bound for. The sweep and Refresh use it to decide which views
        /// to unbind.
        /// </summary>
        private List<CachedCell> _cellsMap;

        private View _tableHeaderView;
        private View _tableFooterView;
        private View _tableVirtualFooterView;

        /// <summary>
        /// True while a sweep is waiting on its delay, so further GetView calls in that window do
        /// not start another sweep.
        /// </summary>
        private Boolean _scheduled;
        private Boolean _isWaitingNextPage;
        /// <summary>
        /// Next ids for newly created section header and footer nodes. Each new node takes the
        /// current value and the counter moves one step further down, so a given Section's header
        /// or footer keeps its id only while its node object is reused.
        /// </summary>
        private long _headerItemIdsRangeStart = -900000000000001;
        private long _footerItemIdsRangeStart = -900000100000002;

        enum ItemNodeType
        {
            TableHeader,
            Header,
            Item,
            Footer,
            VirtualFooter,
            TableFooter,   
        }

        class Section
        {
            public String Category;
            readonly public List<int> ItemIndexes = new List<int>();
        }

        /// <summary>
        /// One row of the flat list. Header, footer, table and loading-row nodes have SourceIndex
        /// -1 and no Item; item nodes carry the frame index of their item.
        /// </summary>
        class ItemNode
        {
            public long Id;
            public ItemNodeType NodeType;
            public Object Item;
            public String Style;
            public int SourceIndex;
            public Section Section;

            public Boolean IsRealItem
            {
                get { return SourceIndex >= 0; }
            }
        }

        class CachedCell
        {
            public int Position;
            public ItemNode Node;
            public View Cell;
            public String CellType;
            public ItemPositionEnum ItemPositionStyle;
        }

        /// <summary>
        /// Used by the Xamarin.Android runtime when it needs a managed wrapper for an existing Java
        /// instance; it leaves every field null.
        /// </summary>
        public ListFrameAbsListViewAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public ListFrameAbsListViewAdapter(IListFrame frame, AbsListView listView)
        {
            _frame = frame;
            _listView = listView;
            // The frame may supply its own view factory and binder; otherwise the default one is
            // used.
            _adapter = frame.As<IListFrameToListViewAdapter>() ?? new DefaultListFrameToListViewAdapter();
            _sections = new List<Section>();
            _itemNodes = new List<ItemNode>();
            _cellStyles = new List<String>();
            _realToVirtualIndexesMap = new Dictionary<int, int>();
            _cellsMap = new List<CachedCell>();

            // The fields are still null here, so all three views come from the adapter. A null
            // table header or footer view means CollectItems adds no node for it.
            _tableHeaderView = _tableHeaderView ?? _adapter.CreateTableHeaderView();
            _tableFooterView = _tableFooterView ?? _adapter.CreateTableFooterView();
            _tableVirtualFooterView = _tableVirtualFooterView ?? _adapter.CreateVirtualFooterView();

            // Sections must be collected first, because CollectItems walks _sections to lay out
            // the rows.
            CollectSections();
            CollectItems();
        }

        ItemNode GetItemNode(int position)
        {
            return _itemNodes[position];
        }

        /// <summary>
        /// Real items return the frame's item. Header and footer rows return their section's
        /// category, and table and loading rows, which have no section, return their node type name
        /// such as "TableHeader".
        /// </summary>
        public override Object this[int position]
        {
            get
            {
                var itemNode = GetItemNode(position);
                if(itemNode.IsRealItem)
                {
                    return itemNode.Item;
                }
                return itemNode.Section == null ? itemNode.NodeType.ToString() : itemNode.Section.Category;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a frame index not placed by the latest CollectItems. The
        /// result already accounts for stacking from the bottom.
        /// </summary>
        public int ConvertRealToVirtualIndex(int realIndex)
        {
            return _realToVirtualIndexesMap[realIndex];
        }

        /// <summary>
        /// Returns -1 for header, footer, table and loading rows, since those nodes have no frame
        /// index.
        /// </summary>
        public int ConvertVirtualToRealIndex(int virtualIndex)
        {
            return GetItemNode(virtualIndex).SourceIndex;
        }

        public override int Count
        {
            get
            {
                return _itemNodes.Count;
            }
        }

        public override long GetItemId(int position)
        {
            // The node's id, which stays with its item across refreshes, as HasStableIds promises.
            return GetItemNode(position).Id;
        }

        /// <summary>
        /// Schedules the sweep first, so views that scrolled away are unbound about 100 ms after
        /// the last burst of GetView calls.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ScheduleUnbindInvisibleCells();
            var cell = convertView ?? CreateCell(position);
            var bindedFrame = cell.GetBindedFrame();
            var itemNode = GetItemNode(position);
            // A recycled view still bound to a different item is unbound before being bound to the
            // new one.
            if (bindedFrame != null && bindedFrame != itemNode.Item)
            {
                cell.UnbindFrameAndChildren();
            }
            BindCell(position, cell);
            CacheCell(cell, position);
            // Reaching the loading row is the signal to fetch more data; RequestNextPage ignores
            // the call while a request is pending.
            if (itemNode.NodeType == ItemNodeType.VirtualFooter)
            {
                RequestNextPage();
            }
            return cell;
        }

        /// <summary>
        /// Runs as async void, so callers never wait for it. Calls during the 100 ms delay return
        /// at once, which folds the many GetView calls of one layout pass into a single sweep.
        /// </summary>
        async void ScheduleUnbindInvisibleCells()
        {
            if(_scheduled)
            {
                return;
            }
            _scheduled = true;
            await Task.Delay(100);
            _scheduled = false;
            if(_disposed)
            {
                return;
            }
            UnbindInvisibleCells();
        }

        /// <summary>
        /// A cached view counts as visible only while it is one of the list view's current
        /// children. Each view not found is unbound, its node link is cleared and it is removed
        /// from the cache. The index steps back after a removal so the next entry is not skipped.
        /// </summary>
        void UnbindInvisibleCells()
        {
            // Local copies let the method return quietly when Dispose has already set the fields
            // to null.
            var cellsMap = _cellsMap;
            var listView = _listView;
            if (cellsMap == null || listView == null)
            {
                return;
            }
            for(var i = 0; i < cellsMap.Count; i++)
            {
                var cachedCell = cellsMap.ElementAtOrDefault(i);
                if (cachedCell != null)
                {
                    var cell = cachedCell.Cell;
                    var isCellInTheList = false;
                    for (var j = 0; j < listView.ChildCount; j++)
                    {
                        if (listView.GetChildAt(j) == cell)
                        {
                            isCellInTheList = true;
                            break;
                        }
                    }
                    if (!isCellInTheList)
                    {
                        cell.UnbindFrameAndChildren();
                        cachedCell.Node = null;
                        _cellsMap.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Matches by view reference with a linear scan, so each view has at most one cache entry.
        /// </summary>
        private CachedCell GetCachedCell(View cell)
        {
            for(var i = 0; i < _cellsMap.Count; i++)
            {
                if(_cellsMap[i].Cell == cell)
                {
                    return _cellsMap[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Table header, table footer and virtual footer views are never cached, so neither the
        /// sweep nor Refresh unbinds them. CellType is set only when a view is first cached;
        /// Position, Node and ItemPositionStyle are updated on every call.
        /// </summary>
        private void CacheCell(View cell, int position)
        {
            var itemNode = GetItemNode(position);
            if (itemNode.NodeType == ItemNodeType.TableHeader || itemNode.NodeType == ItemNodeType.TableFooter 
                || itemNode.NodeType == ItemNodeType.VirtualFooter)
            {
                return;
            }
            var cachedCell = GetCachedCell(cell);
            if (cachedCell == null)
            {
                cachedCell = new CachedCell
                {
                    Cell = cell,
                    ItemPositionStyle = GetItemPositionStyle(itemNode),
                    CellType = _cellStyles[GetItemViewType(position)],
                    Node = itemNode
                };
                _cellsMap.Add(cachedCell);
            }
            cachedCell.Position = position;
            cachedCell.Node = itemNode;
            cachedCell.ItemPositionStyle = GetItemPositionStyle(itemNode);
        }

        /// <summary>
        /// The table header, table footer and loading-row views are created once and returned for
        /// every request. Section header and footer views come from the adapter per category. Item
        /// views come from the adapter per style string. A null result from the adapter is replaced
        /// by a view that takes no space.
        /// </summary>
        private View CreateCell(int position)
        {
            var itemNode = GetItemNode(position);
            var cellStyle = _cellStyles[GetItemViewType(position)];
            if (itemNode.NodeType == ItemNodeType.TableHeader)
            {
                return _tableHeaderView ?? (_tableHeaderView = _adapter.CreateTableHeaderView() ?? CreateEmptyView());
            }
            if(itemNode.NodeType == ItemNodeType.TableFooter)
            {
                return _tableFooterView ?? (_tableFooterView = _adapter.CreateTableFooterView() ?? CreateEmptyView());
            }
            if(itemNode.NodeType == ItemNodeType.VirtualFooter)
            {
                return _tableVirtualFooterView ?? (_tableVirtualFooterView = _adapter.CreateVirtualFooterView() ?? CreateDeafultVirtualFooterView());
            }
            if(itemNode.NodeType == ItemNodeType.Header)
            {
                return _adapter.CreateSectionHeaderView(itemNode.Section.Category) ?? CreateEmptyView();
            }
            if(itemNode.NodeType == ItemNodeType.Footer)
            {
                return _adapter.CreateSectionFooterView(itemNode.Section.Category) ?? CreateEmptyView();
            }
            return _adapter.CreateCellView(cellStyle) ?? CreateEmptyView();
        }

        /// <summary>
        /// A Gone view takes no layout space, so a row without a real view does not show as a blank
        /// gap.
        /// </summary>
        private View CreateEmptyView()
        {
            return new View(_listView.Context)
            {
                Visibility = ViewStates.Gone
            };
        }

        private View CreateDeafultVirtualFooterView()
        {
            return new ProgressBar(_listView.Context)
            {
                Indeterminate = true
            };
        }

        /// <summary>
        /// Table header, footer and loading rows are left as created and never rebound.
        /// </summary>
        private void BindCell(int position, View cell)
        {
            var itemNode = GetItemNode(position);
            if (itemNode.NodeType == ItemNodeType.TableHeader || itemNode.NodeType == ItemNodeType.TableFooter || itemNode.NodeType == ItemNodeType.VirtualFooter)
            {
                return;
            }
            if (itemNode.NodeType == ItemNodeType.Header)
            {
                _adapter.BindSectionHeaderView(cell, itemNode.Section.Category);
                // The plain category binding is applied only when the adapter's binder left the
                // view unbound.
                if(!cell.IsViewBinded())
                {
                    cell.Bind(itemNode.Section.Category);
                }
                return;
            }
            if(itemNode.NodeType == ItemNodeType.Footer)
            {
                _adapter.BindSectionFooterView(cell, itemNode.Section.Category);
                if(!cell.IsViewBinded())
                {
                    cell.Bind(itemNode.Section.Category);
                }
                return;
            }
            // We should always call binding in adapter, to get it work when cell is reused and rebinded
            // The row is bound first, so that rebinding it does not undo what the adapter did.
            cell.Bind(itemNode.Item);
            _adapter.BindCellView(new CellBindingArgs
            {
                Item = itemNode.Item,
                Cell = cell,
                PositionInSection = GetItemPositionStyle(itemNode),
                Category = itemNode.Section.Category
            });
        }

        /// <summary>
        /// Example for a section with indexes [3, 5, 9]: 3 is First, 5 is Middle and 9 is Last. A
        /// section with one item gives Single. Nodes without a section, and headers or footers of
        /// larger sections, give Middle.
        /// </summary>
        private ItemPositionEnum GetItemPositionStyle(ItemNode itemNode)
        {
            // Example: a one-item section gives Single, so headers and footers of that section
            // also get Single, because the count check runs before the index checks.
            var section = itemNode.Section;
            if (section == null || section.ItemIndexes == null || itemNode == null)
            {
                return ItemPositionEnum.Middle;
            }
            if(section.ItemIndexes?.Count == 1)
            {
                return ItemPositionEnum.Single;
            }
            if(section.ItemIndexes?.FirstOrDefault() == itemNode.SourceIndex)
            {
                return ItemPositionEnum.First;
            }
            if(section.ItemIndexes?.LastOrDefault() == itemNode.SourceIndex)
            {
                return ItemPositionEnum.Last;
            }
            return ItemPositionEnum.Middle;
        }

        /// <summary>
        /// Picks a style string for the row and returns its index in _cellStyles, appending unseen
        /// strings. Each category gets its own header and footer type. For example, category "A"
        /// gives "_section_header_A", so views are only recycled between headers of the same
        /// category. Item rows use the frame's type name, or "default_cell" when it is null.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var itemNode = GetItemNode(position);
            String cellStyle;
            if (itemNode.NodeType == ItemNodeType.TableHeader)
            {
                cellStyle = "_table_header";
            }
            else if(itemNode.NodeType == ItemNodeType.TableFooter)
            {
                cellStyle = "_table_footer";
            }
            else if(itemNode.NodeType == ItemNodeType.VirtualFooter)
            {
                cellStyle = "_virtual_footer";
            }
            else if(itemNode.NodeType == ItemNodeType.Header)
            {
                cellStyle = "_section_header_{0}".FormatWith(itemNode.Section.Category ?? "NULL");
            }
            else if(itemNode.NodeType == ItemNodeType.Footer)
            {
                cellStyle = "_section_footer_{0}".FormatWith(itemNode.Section.Category ?? "NULL");
            }
            else
            {
                cellStyle = _frame.GetItemType(itemNode.Item) ?? "default_cell";
            }
            var cellStyleIndex = _cellStyles.IndexOf(cellStyle);
            if (cellStyleIndex >= 0)
            {
                return cellStyleIndex;
            }
            _cellStyles.Add(cellStyle);
            return _cellStyles.Count - 1;
        }

        /// <summary>
        /// AbsListView expects every value from GetItemViewType to stay below this count, so at
        /// most 500 distinct style strings can be used.
        /// </summary>
        public override int ViewTypeCount
        {
            get { return 500; }
        }

        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        public bool ShouldReverseIndex
        {
            get
            {
                return _listView.StackFromBottom;
            }
        }

        /// <summary>
        /// Header, footer, table and loading rows are never clickable. Items that are not IFrame
        /// are always enabled, while IFrame items follow their state in FrameState.Main.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            var itemNode = GetItemNode(position);
            if (!itemNode.IsRealItem)
            {
                return false;
            }
            var frame = itemNode.Item as IFrame;
            if (frame == null)
            {
                return true;
            }
            return frame.IsEnabled(FrameState.Main);
        }

        /// <summary>
        /// Returns false because non-item rows are disabled, which tells the list view to ask
        /// IsEnabled for each position.
        /// </summary>
        public override bool AreAllItemsEnabled()
        {
            return false;
        }

        /// <summary>
        /// Rebuilds _sections in the frame's item order. Sections appear in the order their
        /// category is first met, and each one lists its frame indexes ascending. An existing
        /// Section object is reused for a category seen before, which is what lets CollectItems
        /// find that section's old header and footer nodes by reference.
        /// </summary>
        private void CollectSections()
        {
            if(_disposed)
            {
                return;
            }
            var sections = _sections;
            if (sections == null)
            {
                return;
            }
            var newSectionsMap = new Dictionary<string, Section>();
            var previousSections = new List<Section>(sections);
            for (var i = 0; i < sections.Count; i++)
            {
                // Old sections are emptied before the rebuild, because a reused Section would
                // otherwise keep indexes from the previous pass.
                sections[i].ItemIndexes.Clear();
            }
            sections.Clear();
            var frame = _frame;
            if (frame == null)
            {
                return;
            }
            for (var i = 0; i < frame.ItemsCount; i++)
            {
                var item = frame.GetItemAtIndex(i);
                var category = frame.GetItemCategory(item);
                // Null categories are stored under "NULL" in the map, so all uncategorised items
                // share one section. That section gets no header or footer rows in CollectItems.
                var section = newSectionsMap.GetOrDefault(category ?? "NULL");
                if (section == null)
                {
                    section = previousSections.FirstOrDefault(x => x.Category == category) ?? new Section { Category = category };
                    sections.Add(section);
                    newSectionsMap[category ?? "NULL"] = section;
                }
                section.ItemIndexes.Add(i);
            }
        }

        /// <summary>
        /// Lays out the rows as: optional table header; then for each section a header, its items
        /// and a footer, where header and footer are added only for a non-null category; then a
        /// table footer or the loading row. Old nodes are reused by type and Section, or for items
        /// by reference to the same item object, so their ids stay stable.
        /// </summary>
        private void CollectItems()
        {
            if(_disposed)
            {
                return;
            }
            var newItemNodes = _itemNodes;
            if (newItemNodes == null)
            {
                return;
            }
            var frame = _frame;
            if (frame == null)
            {
                return;
            }
            var previousItemNodes = new List<ItemNode>(newItemNodes);
            // The same list object is refilled in place, and its old contents are kept in
            // previousItemNodes only for reuse lookups.
            newItemNodes.Clear();
            if (_tableHeaderView != null)
            {
                var tableHeaderNode = previousItemNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.TableHeader) ?? new ItemNode
                {
                    NodeType = ItemNodeType.TableHeader,
                    SourceIndex = -1,
                    Section = null,
                    Id = _tableHeaderItemId
                };
                newItemNodes.Add(tableHeaderNode);
            }
            for (int i = 0; i < _sections.Count; i++)
            {
                var section = _sections[i];
                if (section.Category != null)
                {
                    var headerNode = previousItemNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.Header && x.Section == section);
                    if (headerNode == null)
                    {
                        headerNode = new ItemNode
                        {
                            NodeType = ItemNodeType.Header,
                            SourceIndex = -1,
                            Section = section,
                            Id = _headerItemIdsRangeStart--
                        };
                    }
                    newItemNodes.Add(headerNode);
                }
                var realToVirtualIndexesMap = _realToVirtualIndexesMap;
                if(realToVirtualIndexesMap == null)
                {
                    return;
                }
                for(int j = 0; j < section.ItemIndexes.Count; j++)
                {
                    var item = frame.GetItemAtIndex(section.ItemIndexes[j]);
                    var itemNode = previousItemNodes.FirstOrDefault(x => x.Item == item);
                    if (itemNode == null)
                    {
                        itemNode = new ItemNode
                        {
                            Item = item,
                            Style = "default",
                            NodeType = ItemNodeType.Item,
                            Section = section,
                            Id = frame.GetItemId(item)
                        };
                    }
                    // Set on reused nodes too, because an item's index in the frame can shift
                    // between refreshes, and its section when its category changes.
                    itemNode.SourceIndex = section.ItemIndexes[j];
                    itemNode.Section = section;
                    newItemNodes.Add(itemNode);
                    // Add "real index - virtual index" to the list
                    realToVirtualIndexesMap[section.ItemIndexes[j]] = newItemNodes.Count - 1;
                }
                if (section.Category != null)
                {
                    var footerNode = previousItemNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.Footer && x.Section == section);
                    if (footerNode == null)
                    {
                        footerNode = new ItemNode
                        {
                            NodeType = ItemNodeType.Footer,
                            SourceIndex = -1,
                            Section = section,
                            Id = _footerItemIdsRangeStart--
                        };
                    }
                    newItemNodes.Add(footerNode);
                }
            }
            // For bottom-up stacking the rows are reversed and every mapped position p becomes
            // Count-1-p. Example: with rows [table header, header, a, b, footer], a at 2 stays at
            // 2 and b at 3 moves to 1. The table footer or loading row is added after this step,
            // so it is not part of the reversal.
            if (_listView.StackFromBottom)
            {
                newItemNodes.Reverse();
                _realToVirtualIndexesMap.Keys.ToList().ForEach(key => _realToVirtualIndexesMap[key] = newItemNodes.Count - 1 - _realToVirtualIndexesMap[key]);
            }
            var virtualScrollable = frame.AsVirtuallyScrollable();
            // Without paging the list ends with the table footer when one exists. The loading row
            // is used only while the frame's paging is enabled.
            if (virtualScrollable == null || !virtualScrollable.Enabled)
            {
                if (_tableFooterView != null)
                {
                    var tableFooterNode = previousItemNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.TableFooter) ?? new ItemNode
                    {
                        NodeType = ItemNodeType.TableFooter,
                        SourceIndex = -1,
                        Section = null,
                        Id = _tableFooterItemId
                    };
                    newItemNodes.Add(tableFooterNode);
                }
                return;
            }
            // A new node is built every time, but its fixed id keeps the row identity stable.
            var virtualFooterNode = new ItemNode
            {
                NodeType = ItemNodeType.VirtualFooter,
                SourceIndex = -1,
                Section = null,
                Id = _tableVirtualFooterItemId
            };
            // When stacking from the bottom, the loading row goes first, so every mapped position
            // moves up by one. In the example above, a goes from 2 to 3 and b from 1 to 2.
            if(_listView.StackFromBottom)
            {
                newItemNodes.Insert(0, virtualFooterNode);
                _realToVirtualIndexesMap.Keys.ToList().ForEach(key => _realToVirtualIndexesMap[key]++);
            }
            else
            {
                newItemNodes.Add(virtualFooterNode);
            }
        }

        /// <summary>
        /// Skipped while a page request is pending, because the page callback clears that flag and
        /// then calls Refresh itself. The method does not notify the list view, so a caller that
        /// changes data must still call NotifyDataSetChanged.
        /// </summary>
        public virtual void Refresh()
        {
            if (_isWaitingNextPage || _disposed)
            {
                return;
            }
            var adapter = _adapter;
            _realToVirtualIndexesMap.Clear();
            // Table views the adapter did not supply earlier are requested again, so a header or
            // footer can appear once the adapter can provide it.
            _tableHeaderView = _tableHeaderView ?? adapter.CreateTableHeaderView();
            _tableFooterView = _tableFooterView ?? adapter.CreateTableFooterView();
            _tableVirtualFooterView = _tableVirtualFooterView ?? adapter.CreateVirtualFooterView();
            CollectSections();
            CollectItems();
            var cellsMap = _cellsMap;
            var itemNodes = _itemNodes;
            if (cellsMap == null || itemNodes == null)
            {
                return;
            }
            // Each cached view is checked against the rebuilt rows. A view whose node is no longer
            // present is unbound and dropped. A view that remains gets its new position.
            for (var i = 0; i < _cellsMap.Count; i++)
            {
                var cachedCell = cellsMap.ElementAtOrDefault(i);
                if (cachedCell == null)
                {
                    continue;
                }
                var itemNode = cachedCell.Node;
                if (itemNode == null)
                {
                    continue;
                }
                var index = itemNodes.IndexOf(itemNode);
                if (index < 0)
                {
                    cellsMap.Remove(cachedCell);
                    cachedCell.Cell?.UnbindFrameAndChildren();
                    i--;
                    continue;
                }
                cachedCell.Position = index;
                // Some cells can be reused while adapter is not refreshed, but cell fail can be changed for such cells
                // We should unbind cell manually if its real position changed (real position includes section header/footers for example)
                if (GetItemPositionStyle(itemNode) != cachedCell.ItemPositionStyle)
                {
                    cellsMap.Remove(cachedCell);
                    cachedCell.Cell?.UnbindFrameAndChildren();
                    i--;
                    continue;
                }
            }
        }

        /// <summary>
        /// Only one page request runs at a time. The handler removes itself when the page arrives,
        /// clears the pending flag, and then rebuilds and redraws the list.
        /// </summary>
        private void RequestNextPage()
        {
            if (_disposed)
            {
                return;
            }
            var virtualScrollable = _frame.AsVirtuallyScrollable();
            if (virtualScrollable == null || !virtualScrollable.Enabled)
            {
                return;
            }
            if (_isWaitingNextPage)
            {
                return;
            }
            _isWaitingNextPage = true;
            // The handler is declared before it is assigned so the lambda can refer to itself when
            // unsubscribing.
            Action<bool> complete = null;
            complete = hasNewRows =>
            {
                virtualScrollable.NextPageLoaded -= complete;
                // Cleared before Refresh, which would otherwise return without doing anything
                // while the flag is set.
                _isWaitingNextPage = false;
                if (_disposed)
                {
                    return;
                }
                Refresh();
                NotifyDataSetChanged();
            };
            virtualScrollable.NextPageLoaded += complete;
            virtualScrollable.RequestNextPage();
        }

        /// <summary>
        /// Unbinds every cached view and the table header and footer, then drops the references.
        /// The collect methods, the sweep and the page callback check the flag or the null fields
        /// and stop instead of touching released objects.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _disposed = true;
                for (var i = 0; i < _cellsMap.Count; i++)
                {
                    _cellsMap[i].Cell.UnbindFrameAndChildren();
                }
                if(_tableHeaderView != null)
                {
                    _tableHeaderView.UnbindFrameAndChildren();
                    _tableHeaderView = null;
                }
                if(_tableFooterView != null)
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
