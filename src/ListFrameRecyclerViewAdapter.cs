/*
 * Turns the items of an IListFrame into one flat list of RecyclerView rows. Items are grouped by
 * category into sections, each with header and footer rows, and there may be a table header, a
 * table footer, or a virtual footer that loads the next page when it is bound. The constructor and
 * Refresh rebuild the layout, and they must run CollectSections before CollectItems, because
 * CollectItems walks the sections it produces. GetItemViewType registers a view factory the first
 * time it meets a style, and OnCreateViewHolder relies on that factory already being registered.
 * Click handlers map a row position back to its node and forward only real item rows to the frame.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

using System;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;
using Object = Java.Lang.Object;

namespace SolmeTix
{
    public class ListFrameRecyclerViewAdapter : RecyclerView.Adapter, View.IOnClickListener, View.IOnLongClickListener
    {
        public enum ItemNodeType
        {
            TableHeader,
            Header,
            Item,
            Footer,
            VirtualFooter,
            TableFooter
        }

        /// <summary>
        /// Holds one category and the frame indexes of its items, in frame order.
        /// </summary>
        class Section
        {
            public string Category;
            public readonly List<int> ItemIndexes = new List<int>();
        }

        /// <summary>
        /// Describes one row. SourceIndex is the frame index for item rows and -1 for every other
        /// kind of row, which is what IsRealItem tests.
        /// </summary>
        class ItemNode
        {
            public long Id;
            public ItemNodeType NodeType;
            public object Item;
            public string Style;
            public int SourceIndex;
            public Section Section;
            public bool IsRealItem => SourceIndex >= 0;
        }

        /// <summary>
        /// These fixed negative ids give the table rows stable ids. They differ from each other and
        /// from the header and footer ranges, which start at -900000000000001 and -900000100000002
        /// and count down.
        /// </summary>
        private static long _tableHeaderItemId = -900000000000000L;
        private static long _tableFooterItemId = -900000100000000L;
        private static long _tableVirtualFooterItemId = -900000100000001L;
        /// <summary>
        /// Checked by the collection methods and by the paging callback so that no work runs after
        /// Dispose.
        /// </summary>
        private volatile bool _disposed;
        private RecyclerView _recyclerView;
        private List<ItemNode> _itemNodes;
        /// <summary>
        /// Maps a frame item index to that item's row position. CollectItems fills it and Refresh
        /// clears it.
        /// </summary>
        private Dictionary<int, int> _realToVirtualIndexesMap;
        private IListFrame _frame;
        private HashSet<string> _registeredCellStyles;
        /// <summary>
        /// The key is the hash of a style string, the same value GetItemViewType returns as the
        /// view type.
        /// </summary>
        private Dictionary<int, Func<View>> _cellFactories;
        private IListFrameToListViewAdapter _adapter;
        private List<Section> _sections;
        private View _tableHeaderView;
        private View _tableFooterView;
        private View _tableVirtualFooterView;

        public ItemNodeType GetItemNodeType(int position) => _itemNodes[position].NodeType;

        /// <summary>
        /// Constructor used by the Java runtime. It creates none of the collections, so ItemCount
        /// reports 0 and the other members have no layout to work on.
        /// </summary>
        public ListFrameRecyclerViewAdapter(nint handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Set while a next-page request is waiting for an answer. Refresh returns early while it
        /// is set.
        /// </summary>
        private bool _isWaitingNextPage;
        private long _headerItemIdsRangeStart = -900000000000001L;
        private long _footerItemIdsRangeStart = -900000100000002L;

        /// <summary>
        /// Builds the first layout at once, so ItemCount and positions are valid before the adapter
        /// is attached.
        /// </summary>
        public ListFrameRecyclerViewAdapter(IListFrame frame, RecyclerView recyclerView)
        {
            //To keep virtual footer research at the end and cell styles valid, virtual footer ids andw headers ids are unique.
            _frame = frame;
            _recyclerView = recyclerView;
            // If the frame cannot be viewed as an IListFrameToListViewAdapter, a
            // DefaultListFrameToListViewAdapter creates and binds the views.
            _adapter = _frame.As<IListFrameToListViewAdapter>() ?? new DefaultListFrameToListViewAdapter();

            _sections = new List<Section>();
            _itemNodes = new List<ItemNode>();
            _registeredCellStyles = new HashSet<string>();
            _cellFactories = new Dictionary<int, Func<View>>();
            _realToVirtualIndexesMap = new Dictionary<int, int>();

            // The table header and table footer rows are added only when these views are non-null.
            _tableHeaderView = _tableHeaderView ?? _adapter?.CreateTableHeaderView();
            _tableFooterView = _tableFooterView ?? _adapter?.CreateTableFooterView();
            _tableVirtualFooterView = _tableVirtualFooterView ?? _adapter?.CreateVirtualFooterView();

            CollectSections();
            CollectItems();
        }

        /// <summary>
        /// Returns the item for item rows and the category for section header and footer rows.
        /// Table rows have no section, so they return their node type's name, for example
        /// "TableHeader".
        /// </summary>
        public object this[int position]
        {
            get
            {
                var node = _itemNodes[position];
                if (node.IsRealItem)
                    return node.Item;

                if (node.Section == null)
                    return node.NodeType.ToString();

                return node.Section.Category;
            }
        }

        /// <summary>
        /// Only indexes placed by the last CollectItems are in the map. Any other index makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public int ConvertRealToVirtualIndex(int realIndex) => _realToVirtualIndexesMap[realIndex];

        /// <summary>
        /// Returns -1 for header, footer and table rows.
        /// </summary>
        public int ConvertVirtualToRealIndex(int virtualIndex) => _itemNodes[virtualIndex].SourceIndex;


        public override long GetItemId(int position) => _itemNodes[position].Id;

        public override int ItemCount => _itemNodes?.Count ?? 0;

        /// <summary>
        /// A row is Selected exactly when it shows an item whose index is in the frame's
        /// SelectedItemsIndexes; header, footer and table rows never are.
        /// </summary>
        public void UpdateSelectedState(View cell, int position)
        {
            var node = _itemNodes[position];
            cell.Selected = node.IsRealItem && _frame.SelectedItemsIndexes.Contains(node.SourceIndex);
        }

        /// <summary>
        /// Binding the virtual footer means the user has scrolled to the end of the list, and that
        /// is what requests the next page.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            BindCell(position, holder);
            UpdateSelectedState(holder.ItemView, position);
            if (_itemNodes[position].NodeType == ItemNodeType.VirtualFooter)
                RequestNextPage();
        }

        /// <summary>
        /// The viewType must already be registered by GetItemViewType. The click listeners sit on
        /// the cell's root view, which OnClick and OnLongClick map back to a position.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var cell = _cellFactories[viewType]();
            cell.SetOnClickListener(this);
            cell.SetOnLongClickListener(this);
            return new SimpleViewHolder(cell);
        }

        /// <summary>
        /// Removes the frame binding when a view is recycled, so a reused view does not keep its
        /// previous binding.
        /// </summary>
        public override void OnViewRecycled(Object holder)
        {
            var androidHolder = (RecyclerView.ViewHolder)holder;
            base.OnViewRecycled(holder);
            if (FrameBinder.GetBindedFrame(androidHolder.ItemView) is { })
                FrameBinder.Unbind(androidHolder.ItemView);
        }

        /// <summary>
        /// Fallback for when the adapter creates no view. It takes up no space because it is Gone.
        /// </summary>
        private View CreateEmptyView() => new View(_recyclerView.Context) { Visibility = ViewStates.Gone };

        private View CreateDeafultVirtualFooterView() => new Android.Widget.ProgressBar(_recyclerView.Context) { Indeterminate = true };

        /// <summary>
        /// Table rows and the virtual footer are not bound at all. Header and footer view types
        /// include their category, so a header view is only reused for that same category.
        /// </summary>
        private void BindCell(int position, RecyclerView.ViewHolder holder)
        {
            var node = _itemNodes[position];
            if (node.NodeType is ItemNodeType.TableHeader || node.NodeType is ItemNodeType.TableFooter || node.NodeType is ItemNodeType.VirtualFooter)
                return;

            var cell = holder.ItemView;
            if (node.NodeType is ItemNodeType.Header)
            {
                _adapter.BindSectionHeaderView(cell, node.Section.Category);
                if (!FrameBinder.IsViewBinded(cell))
                    FrameBinder.Bind(cell, node.Section.Category);
                return;
            }

            if (node.NodeType is ItemNodeType.Footer)
            {
                _adapter.BindSectionFooterView(cell, node.Section.Category);
                if (!FrameBinder.IsViewBinded(cell))
                    FrameBinder.Bind(cell, node.Section.Category);
                return;
            }

            // PositionInSection lets the cell style itself as the first, last, only or a middle
            // row of its section.
            var cellArgs = new CellBindingArgs
            {
                Item = node.Item,
                Cell = cell,
                PositionInSection = GetItemPositionStyle(node),
                Category = node.Section.Category
            };

            // Item cells are always rebound, because a recycled cell may hold another item. The row
            // is bound first, so that rebinding it does not undo what the adapter did.
            FrameBinder.Bind(cell, node.Item);

            _adapter.BindCellView(cellArgs);
        }

        /// <summary>
        /// Compares the node's frame index with its section's first and last indexes. With
        /// ItemIndexes [3,5,8], index 3 gives First, 8 gives Last and 5 gives Middle. A one-item
        /// section gives Single, and a node with no section gives Middle.
        /// </summary>
        private ItemPositionEnum GetItemPositionStyle(ItemNode itemNode)
        {
            var section = itemNode.Section;
            if (section == null || section.ItemIndexes == null || itemNode == null)
                return ItemPositionEnum.Middle;

            if (section?.ItemIndexes?.Count == 1)
                return ItemPositionEnum.Single;

            if (section?.ItemIndexes.FirstOrDefault() == itemNode.SourceIndex)
                return ItemPositionEnum.First;

            if (section?.ItemIndexes.LastOrDefault() == itemNode.SourceIndex)
                return ItemPositionEnum.Last;

            return ItemPositionEnum.Middle;
        }

        /// <summary>
        /// The view type is the hash of a style string. Table rows share fixed styles, each header
        /// and footer gets a style per category (a null category becomes "NULL", as in
        /// "_section_header_NULL"), and item rows use the frame's type for the item or
        /// "default_cell".
        /// </summary>
        public override int GetItemViewType(int position)
        {
            string style;
            var itemNode = _itemNodes[position];
            if (itemNode.NodeType is ItemNodeType.TableHeader)
                style = "_table_header";
            else if (itemNode.NodeType is ItemNodeType.TableFooter)
                style = "_table_footer";
            else if (itemNode.NodeType is ItemNodeType.VirtualFooter)
                style = "_virtual_footer";
            else if (itemNode.NodeType is ItemNodeType.Header)
                style = $"_section_header_{itemNode.Section.Category ?? "NULL"}";
            else if (itemNode.NodeType is ItemNodeType.Footer)
                style = $"_section_footer_{itemNode.Section.Category ?? "NULL"}";
            else
                style = _frame.GetItemType(itemNode.Item) ?? "default_cell";

            // HashSet.Add returns true only the first time a style is seen, so each factory is
            // registered once. Header and footer factories capture the category of the node that
            // first registered them, which matches every later row of that style.
            if (_registeredCellStyles.Add(style))
            {
                switch (itemNode.NodeType)
                {
                    case ItemNodeType.TableHeader:
                        // The ??= keeps a single table header view, so every call to this factory
                        // returns the same instance.
                        _cellFactories[style.GetHashCode()] = () => _tableHeaderView ??= _adapter.CreateTableHeaderView() ?? CreateEmptyView();
                        break;
                    case ItemNodeType.Header:
                        _cellFactories[style.GetHashCode()] = () => _adapter.CreateSectionHeaderView(itemNode.Section.Category) ?? CreateEmptyView();
                        break;
                    case ItemNodeType.Item:
                        _cellFactories[style.GetHashCode()] = () => _adapter.CreateCellView(style) ?? CreateEmptyView();
                        break;
                    case ItemNodeType.Footer:
                        _cellFactories[style.GetHashCode()] = () => _adapter.CreateSectionFooterView(itemNode.Section.Category) ?? CreateEmptyView();
                        break;
                    case ItemNodeType.VirtualFooter:
                        // If the adapter gives no virtual footer view, an indeterminate
                        // ProgressBar is used instead.
                        _cellFactories[style.GetHashCode()] = () => _tableVirtualFooterView ??= _adapter.CreateVirtualFooterView() ?? CreateDeafultVirtualFooterView();
                        break;
                    case ItemNodeType.TableFooter:
                        _cellFactories[style.GetHashCode()] = () => _tableFooterView ??= _adapter.CreateTableFooterView() ?? CreateEmptyView();
                        break;
                }
            }

            return style.GetHashCode();
        }

        /// <summary>
        /// Rebuilds the sections in order of each category's first appearance in the frame. For
        /// categories A, B, A, null it gives A:[0,2], B:[1], null:[3]. Section objects are reused
        /// by category so that CollectItems, which matches header and footer nodes by Section
        /// reference, keeps their ids.
        /// </summary>
        private void CollectSections()
        {
            if (_disposed) return;
            var sections = _sections;
            if (sections is null) return;
            var sectionsMap = new Dictionary<string, Section>();
            // The old sections are copied before the list is cleared, so they can still be reused
            // below.
            var initialListOfSections = new List<Section>(sections);
            // Reused sections must start with no indexes, or the indexes from the last pass would
            // be counted twice.
            for (var i = 0; i < sections.Count; i++)
                sections[i].ItemIndexes.Clear();
            sections.Clear();

            var frame = _frame;
            if (frame is null) return;
            for (int index = 0; index < frame.ItemsCount; index++)
            {
                var itemCategory = frame.GetItemCategory(frame.GetItemAtIndex(index));

                // A null category is keyed as "NULL" because a dictionary key cannot be null.
                if (sectionsMap.GetOrDefault(itemCategory ?? "NULL") is not { } section)
                {
                    section = initialListOfSections.FirstOrDefault(x => x.Category == itemCategory) ?? new Section { Category = itemCategory };
                    sections.Add(section);
                    sectionsMap[itemCategory ?? "NULL"] = section;
                }

                section.ItemIndexes.Add(index);
            }
        }

        /// <summary>
        /// Lays out the rows as: optional table header; for each section a header, its items and a
        /// footer (a null-category section gets neither header nor footer); then a table footer, or
        /// a virtual footer when paging is on. For the example in CollectSections, with a table
        /// header, that gives TableHeader, Header A, item 0, item 2, Footer A, Header B, item 1,
        /// Footer B, item 3. The index map is then {0:2, 2:3, 1:6, 3:8}.
        /// </summary>
        private void CollectItems()
        {
            if (_disposed) return;
            var items = _itemNodes;
            if (items is null) return;
            var frame = _frame;
            if (frame is null) return;

            // Nodes from the previous layout are kept so that their ids can be reused.
            var initialItems = new List<ItemNode>(items);
            items.Clear();

            if (_tableHeaderView is not null)
            {
                var tableHeaderNode = initialItems.FirstOrDefault(x => x.NodeType is ItemNodeType.TableHeader) ?? new ItemNode { NodeType = ItemNodeType.TableHeader, SourceIndex = -1, Section = null, Id = _tableHeaderItemId };
                items.Add(tableHeaderNode);
            }

            for (var sectionIndex = 0; sectionIndex < _sections.Count; sectionIndex++)
            {
                var section = _sections[sectionIndex];

                if (section.Category != null)
                {
                    // A new header id is taken from the counting-down range only when this section
                    // has no header node from before.
                    var headerNode = initialItems.FirstOrDefault(x => x.NodeType is ItemNodeType.Header && x.Section == section) ?? new ItemNode { NodeType = ItemNodeType.Header, SourceIndex = -1, Section = section, Id = _headerItemIdsRangeStart-- };
                    items.Add(headerNode);
                }

                if (_realToVirtualIndexesMap is not { } realToVirtuaIndexesMap)
                    return;

                for (var indexInSection = 0; indexInSection < section.ItemIndexes.Count; indexInSection++)
                {
                    var item = frame.GetItemAtIndex(section.ItemIndexes[indexInSection]);

                    // Items are matched to the previous pass by reference, so a reused node keeps
                    // its Id and Style. SourceIndex and Section are reassigned below.
                    var node = initialItems.FirstOrDefault(x => x.Item == item);
                    if (node == null)
                    {
                        node = new ItemNode
                        {
                            Item = item,
                            Style = _frame.GetItemType(item),
                            NodeType = ItemNodeType.Item,
                            Section = section,
                            Id = frame.GetItemId(item)
                        };
                    }
                    // These are set even on reused nodes, because an item may have moved to
                    // another index or category.
                    node.SourceIndex = section.ItemIndexes[indexInSection];
                    node.Section = section;
                    items.Add(node);
                    // Records the row position just added, so that ConvertRealToVirtualIndex can
                    // find it.
                    realToVirtuaIndexesMap[section.ItemIndexes[indexInSection]] = items.Count - 1;
                }

                if (section.Category != null)
                {
                    var footerNode = initialItems.FirstOrDefault(x => x.NodeType is ItemNodeType.Footer && x.Section == section) ?? new ItemNode { NodeType = ItemNodeType.Footer, SourceIndex = -1, Section = section, Id = _footerItemIdsRangeStart-- };
                    items.Add(footerNode);
                }
            }

            // When paging is enabled, the virtual footer takes the place of the table footer.
            var virtualFrame = frame.AsVirtuallyScrollable();
            var hasVirtualFrameNextPage = virtualFrame is { Enabled: true };

            if (!hasVirtualFrameNextPage)
            {
                if (_tableFooterView is not null)
                {
                    var tableFooterNode = initialItems.FirstOrDefault(x => x.NodeType is ItemNodeType.TableFooter) ?? new ItemNode { NodeType = ItemNodeType.TableFooter, SourceIndex = -1, Section = null, Id = _tableFooterItemId };
                    items.Add(tableFooterNode);
                }
            }
            else
            {
                // The virtual footer row is always added. Its factory falls back to a ProgressBar
                // if no view exists.
                items.Add(new ItemNode { NodeType = ItemNodeType.VirtualFooter, SourceIndex = -1, Section = null, Id = _tableVirtualFooterItemId });
            }
        }

        /// <summary>
        /// Rebuilds the layout from the frame's current data. It does not notify the RecyclerView,
        /// so the caller must do that afterwards.
        /// </summary>
        public virtual void Refresh()
        {
            if (_isWaitingNextPage || _disposed)
                return;

            //That's needed to not crash when collections changes.
            //It is a lil bit expensive operation but keeps a stability
            var adatpter = _adapter;
            _realToVirtualIndexesMap.Clear();

            _tableHeaderView = _tableHeaderView ?? adatpter?.CreateTableHeaderView();
            _tableFooterView = _tableFooterView ?? adatpter?.CreateTableFooterView();
            _tableVirtualFooterView = _tableVirtualFooterView ?? adatpter?.CreateVirtualFooterView();

            CollectSections();
            CollectItems();
        }

        /// <summary>
        /// Allows only one request at a time. The handler is attached before RequestNextPage is
        /// called, so a page that loads at once is still caught.
        /// </summary>
        private void RequestNextPage()
        {
            if (_disposed)
                return;

            var virtualScrollable = _frame.AsVirtuallyScrollable();
            if (virtualScrollable is not { Enabled: true })
                return;

            if (_isWaitingNextPage) return;

            _isWaitingNextPage = true;
            Action<bool> complete = null;
            // The handler detaches itself so that it runs once per request. It clears the wait
            // flag before Refresh, because Refresh does nothing while the flag is set.
            complete = (hasNewRows) =>
            {
                virtualScrollable.NextPageLoaded -= complete;
                _isWaitingNextPage = false;
                if (_disposed) return;
                Refresh();
                NotifyDataSetChanged();
            };
            virtualScrollable.NextPageLoaded += complete;
            virtualScrollable.RequestNextPage();
        }

        /// <summary>
        /// After disposal _itemNodes is null, so ItemCount reports 0, and the flag stops any paging
        /// callback that is still pending.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _disposed = true;
                //Help GC
                if (_tableHeaderView is not null)
                {
                    _tableHeaderView.UnbindFrameAndChildren();
                    _tableHeaderView = null;
                }

                if (_tableFooterView is not null)
                {
                    _tableFooterView.UnbindFrameAndChildren();
                    _tableFooterView = null;
                }

                _recyclerView = null;
                _frame = null;
                _cellFactories = null;
                _adapter = null;
                _itemNodes = null;
                _sections = null;
            }
        }

        public void OnClick(View view)
        {
            // AdapterPosition is negative when the holder has no current position, for example
            // while the adapter's data is changing.
            var index = _recyclerView.GetChildViewHolder(view).AdapterPosition;
            if (index < 0)
                return;
            var node = _itemNodes[index];

            // Only item rows are forwarded to the frame. Header, footer and table rows ignore
            // clicks.
            if (node.NodeType is ItemNodeType.Item)
                _frame.ItemClick(node.Item);
        }

        public bool OnLongClick(View view)
        {
            var index = _recyclerView.GetChildViewHolder(view).AdapterPosition;
            if (index < 0)
                return false;
            var node = _itemNodes[index];

            // Returns true only for item rows, so only those rows consume the long click.
            if (node.NodeType is ItemNodeType.Item)
            {
                _frame.ItemLongClick(node.Item);
                return true;
            }

            return false;
        }
    }
}
