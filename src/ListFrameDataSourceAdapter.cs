/*
 * Adapts an IListFrame to an Android AbsListView by flattening its items into one list of nodes:
 * an optional table header, then for each category a section header, its items and a section
 * footer, and last either a table footer or, when virtual scrolling is enabled, a loading footer.
 * The constructor and Refresh rebuild this list by running CollectSections and then CollectItems,
 * reusing earlier nodes so that ids and cached cells can carry over. GetView creates or recycles a
 * cell, binds it through FrameBinder and the frame's adapter, and records it in _cellsMap. A
 * debounced sweep then unbinds recorded cells that are no longer children of the list. Showing the
 * loading footer asks the frame for the next page, and the page's completion triggers Refresh and
 * NotifyDataSetChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using BaseAdapter = Android.Widget.BaseAdapter;
using View = Android.Views.View;

namespace SolmeTix
{


	/// <summary>
	/// Binds an IListFrame instance to an AbsListView
	/// </summary>
	public class ListFrameDataSourceAdapter : Android.Widget.BaseAdapter<object>
	{

		/// <summary>
		/// Groups the frame indexes of the items that share one category, in frame order.
		/// </summary>
		private class Section
		{
			public string Category;
			public readonly List<int> ItemIndexes = new List<int>();
		}

		/// <summary>
		/// One row of the flattened list; SourceIndex is the frame index for real items and -1 for
		/// header and footer rows.
		/// </summary>
		private class ItemNode
		{
			public long Id;
			public ItemNodeType NodeType;
			public object Item;
			public string Style;
			public int SourceIndex;
			public Section Section;

			public bool IsRealItem { get { return SourceIndex >= 0; } }
		}

		/// <summary>
		/// A cell that is currently bound, with the node and position style it was bound for, so
		/// that Refresh and the sweep can tell when it must be unbound.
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
			TableHeader = 0,
			Header = 1,
			Item = 2,
			Footer = 3,
			VirtualFooter = 4,
			TableFooter = 5
		}


		/// <summary>
		/// Sections in the order their category first appears in the frame.
		/// </summary>
		private List<Section> _sections;

		/// <summary>
		/// The flattened rows; the list position passed to every adapter override indexes this
		/// list.
		/// </summary>
		private List<ItemNode> _itemNodes;

		/// <summary>
		/// Maps a frame item index to its position in _itemNodes; CollectItems fills it and Refresh
		/// clears it first.
		/// </summary>
		private Dictionary<int, int> _realToVirtualIndexesMap;
		private IListFrame _frame;
		/// <summary>
		/// Interned style strings; the index of a string is the view type reported to the list.
		/// </summary>
		private List<string> _cellStyles;

		private IListFrameToListViewAdapter _adapter;

		private List<CachedCell> _cellsMap;

		private View _tableHeaderView;
		private View _tableFooterView;
		private View _tableVirtualFooterView;

		private volatile bool _disposed;

		private AbsListView _listView;

		/// <summary>
		/// Table-level rows have fixed negative ids, and section headers and footers count down
		/// from separate negative starts, so they stay apart from each other and from the ids the
		/// frame gives its items.
		/// </summary>
		private static long _tableHeaderItemId = 1000000000000L * -900;
		private static long _tableFooterItemId = 1000000000000L * -900 - 100000000;
		private static long _tableVirtualFooterItemId = 1000000000000L * -900 - 100000001;
		private long _headerItemIdsRangeStart = 1000000000000L * -900 - 1;
		private long _footerItemIdsRangeStart = 1000000000000L * -900 - 100000002;

		private bool _scheduled;
		private bool _isWaitingNextPage;

		/// <summary>
		/// Constructor for the Android runtime when it wraps an existing Java object; it sets up no
		/// state.
		/// </summary>
		public ListFrameDataSourceAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public ListFrameDataSourceAdapter(IListFrame frame, AbsListView listView)
		{
			_frame = frame;
			_listView = listView;
			_adapter = _frame.As<IListFrameToListViewAdapter>() ?? new DefaultListFrameToListViewAdapter();

			var adapter = _adapter;

			_sections = new List<Section>();
			_itemNodes = new List<ItemNode>();
			_cellStyles = new List<string>();
			_realToVirtualIndexesMap = new Dictionary<int, int>();
			_cellsMap = new List<CachedCell>();

			// The table views must exist before CollectItems, because it adds a table header or
			// table footer row only when the matching view is not null.
			_tableHeaderView = _tableHeaderView ?? adapter?.CreateTableHeaderView();
			_tableFooterView = _tableFooterView ?? adapter?.CreateTableFooterView();
			_tableVirtualFooterView = _tableVirtualFooterView ?? adapter?.CreateVirtualFooterView();

			CollectSections();
			CollectItems();
		}


		/// <summary>
		/// Returns the item for real rows, the node type's name for table-level rows, which have no
		/// section, and the category for section headers and footers.
		/// </summary>
		public override object this [int position]
		{
			get
			{
				var item = _itemNodes[position];
				if (item.IsRealItem) return item.Item;
				if (item.Section == null) return item.NodeType.ToString(); //footer or header
				return item.Section.Category;
			}
		}

		/// <summary>
		/// Throws if the frame index was not placed by the last rebuild, as the Dictionary indexer
		/// does for a missing key.
		/// </summary>
		public int ConvertRealToVirtualIndex(int realIndex)
		{
			return _realToVirtualIndexesMap[realIndex];
		}

		public int ConvertVirtualToRealIndex(int virtualIndex)
		{
			// Gives -1 for header and footer rows.
			return _itemNodes[virtualIndex].SourceIndex;
		}

		public override int Count => _itemNodes.Count;


		public override long GetItemId(int position)
		{
			return _itemNodes[position].Id;
		}

		/// <summary>
		/// Returns a cell for the row; the list may pass a recycled convertView that was last bound
		/// to another row.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{

			// Each call pushes the sweep of unseen cells at most 100 ms away; further calls in
			// that window do not start another.
			Schedule();

			var cell = convertView ?? CreateCell(position);
			var bindedIface = FrameBinder.GetBindedFrame(cell);
			// A recycled cell still bound to a different object is unbound before BindCell binds
			// it to this row. Header and footer rows have a null Item, so their recycled cells are
			// always unbound here.
			if (bindedIface != null)
				if (!ReferenceEquals(bindedIface, _itemNodes[position].Item))
					cell.UnbindFrameAndChildren();
			BindCell(position, cell);
			TryCacheCell(cell, position);

			// Showing the loading footer means the user scrolled to the end, so the next page is
			// requested.
			if (_itemNodes[position].NodeType == ItemNodeType.VirtualFooter)
				RequestNextPage();


			return cell;

		}


		/// <summary>
		/// Debounce: the flag lets only one delay be pending, and the disposed check stops the
		/// sweep after Dispose.
		/// </summary>
		private async void Schedule()
		{
			if (_scheduled) return;
			_scheduled = true;

			await Task.Delay(100);

			_scheduled = false;
			if (_disposed) return;
			UnbindInvisibleCells();
		}



		/// <summary>
		/// A cell counts as visible only if it is a current child of the list; any other recorded
		/// cell is unbound and dropped from the cache.
		/// </summary>
		private void UnbindInvisibleCells()
		{
			var cells = _cellsMap;
			var list = _listView;
			if (cells == null || list == null) return;

			for (var i = 0; i < cells.Count; i++)
			{
				var cachedRow = cells.ElementAtOrDefault(i);
				if (cachedRow == null) continue;

				var cell = cachedRow.Cell;
				var stillVisible = false;
				for (var j = 0; j < list.ChildCount; j++)
				{
					if (list.GetChildAt(j) == cell)
					{
						stillVisible = true;
						break;
					}
				}
				if (!stillVisible)
				{
					cell.UnbindFrameAndChildren();
					cachedRow.Node = null;
					_cellsMap.RemoveAt(i);
					// Steps back after RemoveAt so that the element shifted into slot i is not
					// skipped.
					i--;
				}
			}
		}



		private CachedCell GetCachedCell(View cell)
		{
			for (var i = 0; i < _cellsMap.Count; i++)
			{
				if (ReferenceEquals(_cellsMap[i].Cell, cell)) return _cellsMap[i];
			}
			return null;
		}


		/// <summary>
		/// Table-level rows are not recorded, so the sweep and Refresh never unbind them. A cell
		/// seen again keeps its entry and gets the new position, node and position style.
		/// </summary>
		private void TryCacheCell(View cell, int position)
		{
			var node = _itemNodes[position];
			if (node.NodeType == ItemNodeType.TableHeader || node.NodeType == ItemNodeType.TableFooter || node.NodeType == ItemNodeType.VirtualFooter)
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
		/// Table-level views are created once and reused on every call. Missing views fall back to
		/// a gone empty view, or to an indeterminate ProgressBar for the loading footer.
		/// </summary>
		private View CreateCell(int position)
		{
			var itemNode = _itemNodes[position];
			var type = _cellStyles[GetItemViewType(position)];

			if (itemNode.NodeType == ItemNodeType.TableHeader) return _tableHeaderView ?? (_tableHeaderView = _adapter.CreateTableHeaderView() ?? CreateEmptyView());
			if (itemNode.NodeType == ItemNodeType.TableFooter) return _tableFooterView ?? (_tableFooterView = _adapter.CreateTableFooterView() ?? CreateEmptyView());
			if (itemNode.NodeType == ItemNodeType.VirtualFooter) return _tableVirtualFooterView ?? (_tableVirtualFooterView = _adapter.CreateVirtualFooterView() ?? CreateDeafultVirtualFooterView());

			if (itemNode.NodeType == ItemNodeType.Header) return _adapter.CreateSectionHeaderView(itemNode.Section.Category) ?? CreateEmptyView();
			if (itemNode.NodeType == ItemNodeType.Footer) return _adapter.CreateSectionFooterView(itemNode.Section.Category) ?? CreateEmptyView();

			return _adapter.CreateCellView(type) ?? CreateEmptyView();
		}

		private View CreateEmptyView()
		{
			return new View(_listView.Context) { Visibility = ViewStates.Gone };
		}

		private View CreateDeafultVirtualFooterView()
		{
			return new ProgressBar(_listView.Context) { Indeterminate = true };
		}

		/// <summary>
		/// Table-level rows are left as created. Section headers and footers are bound to their
		/// category only when FrameBinder has not bound them yet.
		/// </summary>
		private void BindCell(int position, View cell)
		{
			var itemNode = _itemNodes[position];
			if (itemNode.NodeType == ItemNodeType.TableHeader || itemNode.NodeType == ItemNodeType.TableFooter || itemNode.NodeType == ItemNodeType.VirtualFooter)
				return;

			if (itemNode.NodeType == ItemNodeType.Header)
			{
				_adapter.BindSectionHeaderView(cell, itemNode.Section.Category);
				if (!FrameBinder.IsViewBinded(cell))
					FrameBinder.Bind(cell, itemNode.Section.Category);
				return;
			}
			if (itemNode.NodeType == ItemNodeType.Footer)
			{
				_adapter.BindSectionFooterView(cell, itemNode.Section.Category);
				if (!FrameBinder.IsViewBinded(cell))
					FrameBinder.Bind(cell, itemNode.Section.Category);
				return;
			}

			var section = itemNode.Section;
			var args = new CellBindingArgs
			{
				Item = itemNode.Item,
				Cell = cell,
				PositionInSection = GetItemPositionStyle(itemNode),
				Category = section.Category
			};

			// The row is bound first, so that rebinding it does not undo what the adapter did.
			FrameBinder.Bind(cell, itemNode.Item);
			_adapter.BindCellView(args);

		}



		/// <summary>
		/// Picks the cell shape from where the item falls in its section: one item is Single,
		/// the first is First, the last is Last, the rest Middle.
		/// </summary>
		ItemPositionEnum GetItemPositionStyle(ItemNode itemNode)
		{
			// For a section with item indexes [3, 5, 8], source index 3 gives First, 8 gives Last
			// and 5 gives Middle, and a section holding only [4] gives Single.
			var section = itemNode.Section;
			if (section == null) return ItemPositionEnum.Middle; //Header or Footer
			if (section.ItemIndexes.Count == 1) return ItemPositionEnum.Single;
			if (section.ItemIndexes[0] == itemNode.SourceIndex) return ItemPositionEnum.First;
			if (section.ItemIndexes[section.ItemIndexes.Count - 1] == itemNode.SourceIndex) return ItemPositionEnum.Last;
			return ItemPositionEnum.Middle;
		}


		/// <summary>
		/// Each row maps to a style string: fixed names for table rows, a per-category name for
		/// section headers and footers, and the frame's item type or "default_cell" for items. A
		/// string seen for the first time is appended, so view types grow from 0 in order of first
		/// use.
		/// </summary>
		public override int GetItemViewType(int position)
		{
			var itemNode = _itemNodes[position];

			string cellStyle;


			if (itemNode.NodeType == ItemNodeType.TableHeader) cellStyle = "_table_header";
			else if (itemNode.NodeType == ItemNodeType.TableFooter) cellStyle = "_table_footer";
			else if (itemNode.NodeType == ItemNodeType.VirtualFooter) cellStyle = "_virtual_footer";
			else if (itemNode.NodeType == ItemNodeType.Header) cellStyle = "_section_header_{0}".FormatWith(itemNode.Section.Category ?? "NULL");
			else if (itemNode.NodeType == ItemNodeType.Footer) cellStyle = "_section_footer_{0}".FormatWith(itemNode.Section.Category ?? "NULL");
			else cellStyle = _frame.GetItemType(itemNode.Item) ?? "default_cell";


			var index = _cellStyles.IndexOf(cellStyle);
			if (index >= 0) return index;
			_cellStyles.Add(cellStyle);
			return _cellStyles.Count - 1;

		}


		/// <summary>
		/// A fixed upper bound on view types; every index from GetItemViewType has to stay below
		/// it.
		/// </summary>
		public override int ViewTypeCount => 500;

		/// <summary>
		/// Ids stay stable because rebuilds reuse nodes along with their ids.
		/// </summary>
		public override bool HasStableIds => true;

		/// <summary>
		/// Header and footer rows are never enabled; an item that is an IFrame is enabled by its
		/// Main state, and any other item always is.
		/// </summary>
		public override bool IsEnabled(int position)
		{
			if (!_itemNodes[position].IsRealItem) return false;
			var frame = _itemNodes[position].Item as IFrame;
			if (frame == null) return true;
			return frame.IsEnabled(FrameState.Main);
		}

		public override bool AreAllItemsEnabled() { return false; }













		/// <summary>
		/// Existing Section objects are reused by category, so that CollectItems can find the old
		/// header and footer nodes by section reference. A null category is keyed as "NULL", and
		/// its section later gets no header or footer.
		/// </summary>
		private void CollectSections()
		{

			if (_disposed) return;

			var sections = _sections;
			if (sections == null) return;


			var sectionsMap = new Dictionary<string, Section>();
			var allSectionsRemaining = new List<Section>(sections);

			for (var i = 0; i < sections.Count; i++)
				sections[i].ItemIndexes.Clear();
			sections.Clear();

			var frame = _frame;
			if (frame == null) return;


			for (var i = 0; i < frame.ItemsCount; i++)
			{
				var category = frame.GetItemCategory(frame.GetItemAtIndex(i));
				var section = sectionsMap.GetOrDefault(category ?? "NULL");


				if (section == null)
				{

					section = allSectionsRemaining.FirstOrDefault(x => x.Category == category);
					if (section == null)
						section = new Section
						{
							Category = category
						};

					sections.Add(section);
					sectionsMap[category ?? "NULL"] = section;
				}

				section.ItemIndexes.Add(i);
			}
		}


		/// <summary>
		/// Reuses the previous nodes, matching items by reference, section rows by section and
		/// table rows by type, and creates only what is new. This must run after CollectSections,
		/// because it walks _sections.
		/// </summary>
		private void CollectItems()
		{
			if (_disposed) return;

			var listNodes = _itemNodes;
			if (listNodes == null)
				return;
			var frame = _frame;
			if (frame == null) return;

			var allNodes = new List<ItemNode>(listNodes);
			listNodes.Clear();

			if (_tableHeaderView != null)
			{
				var item = allNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.TableHeader);
				if (item == null)
					item = new ItemNode
					{
						NodeType = ItemNodeType.TableHeader,
						SourceIndex = -1,
						Section = null,
						Id = _tableHeaderItemId
					};

				listNodes.Add(item);
			}

			for (var sectionIndex = 0; sectionIndex < _sections.Count; sectionIndex++)
			{

				var section = _sections[sectionIndex];

				if (section.Category != null)
				{
					var headerItem = allNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.Header && x.Section == section);
					if (headerItem == null)
						headerItem = new ItemNode
						{
							NodeType = ItemNodeType.Header,
							SourceIndex = -1,
							Section = section,
							Id = _headerItemIdsRangeStart--
						};
					listNodes.Add(headerItem);
				}

				var realToVirtualIndexesMap = _realToVirtualIndexesMap;
				if (realToVirtualIndexesMap == null) return;

				for (var itemInSectionIndex = 0; itemInSectionIndex < section.ItemIndexes.Count; itemInSectionIndex++)
				{
					var itemIndex = section.ItemIndexes[itemInSectionIndex];
					var item = frame.GetItemAtIndex(itemIndex);
					var itemNode = allNodes.FirstOrDefault(x => x.Item == item);
					if (itemNode == null)
						itemNode = new ItemNode
						{
							Item = item,
							Style = "default",
							NodeType = ItemNodeType.Item,
							Section = section,
							Id = frame.GetItemId(item)
						};

					// The source index and section are reassigned every time because items can move
					// between refreshes, and between sections when their category changes.
					itemNode.SourceIndex = section.ItemIndexes[itemInSectionIndex];
					itemNode.Section = section;

					listNodes.Add(itemNode);
					realToVirtualIndexesMap[section.ItemIndexes[itemInSectionIndex]] = listNodes.Count - 1;
				}

				if (section.Category != null)
				{
					var footerItem = allNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.Footer && x.Section == section);
					if (footerItem == null)
						footerItem = new ItemNode
						{
							NodeType = ItemNodeType.Footer,
							SourceIndex = -1,
							Section = section,
							Id = _footerItemIdsRangeStart--
						};
					listNodes.Add(footerItem);
				}
			}

			// With virtual scrolling enabled, the loading footer takes the place of the table
			// footer.
			var virtualScrollable = frame.AsVirtuallyScrollable();
			if (virtualScrollable == null || !virtualScrollable.Enabled)
			{
				if (_tableFooterView != null)
				{
					var footerItem = allNodes.FirstOrDefault(x => x.NodeType == ItemNodeType.TableFooter);
					if (footerItem == null)
						footerItem = new ItemNode
						{
							NodeType = ItemNodeType.TableFooter,
							SourceIndex = -1,
							Section = null,
							Id = _tableFooterItemId
						};

					listNodes.Add(footerItem);
				}
			}
			else
			{
				listNodes.Add(new ItemNode
				{
					NodeType = ItemNodeType.VirtualFooter,
					SourceIndex = -1,
					Section = null,
					Id = _tableVirtualFooterItemId
				});
			}
		}


		/// <summary>
		/// Does nothing while a page is loading. After the rebuild, each cached cell whose node is
		/// gone, or whose position style changed, is unbound and uncached, so GetView binds it
		/// afresh.
		/// </summary>
		public virtual void Refresh()
		{
			if (_isWaitingNextPage) return;
			if (_disposed) return;

			var adapter = _adapter;

			_realToVirtualIndexesMap.Clear();
			_tableHeaderView = _tableHeaderView ?? adapter?.CreateTableHeaderView();
			_tableFooterView = _tableFooterView ?? adapter?.CreateTableFooterView();
			_tableVirtualFooterView = _tableVirtualFooterView ?? adapter?.CreateVirtualFooterView();

			CollectSections();
			CollectItems();


			var cellsMap = _cellsMap;
			var nodes = _itemNodes;

			if (cellsMap == null || nodes == null) return;


			// Steps back after each removal so that no entry is skipped.
			for (var i = 0; i < _cellsMap.Count; i++)
			{
				var cachedCell = cellsMap.ElementAtOrDefault(i);
				if (cachedCell == null) continue;

				var node = cachedCell.Node;
				if (node == null) continue;
				var index = nodes.IndexOf(node);
				if (index < 0)
				{
					cellsMap.Remove(cachedCell);
					cachedCell.Cell?.UnbindFrameAndChildren();
					i--;
				}
				else
				{
					cachedCell.Position = index;
					if (GetItemPositionStyle(node) != cachedCell.ItemPositionStyle)
					{
						cellsMap.Remove(cachedCell);
						cachedCell.Cell?.UnbindFrameAndChildren();
						i--;
					}
				}
			}
		}



		/// <summary>
		/// Runs only when virtual scrolling is enabled and no page is pending, so at most one
		/// request is in flight.
		/// </summary>
		void RequestNextPage()
		{
			if (_disposed) return;
			var virtualScrollable = _frame.AsVirtuallyScrollable();
			if (virtualScrollable == null || !virtualScrollable.Enabled) return;
			if (_isWaitingNextPage) return;
			_isWaitingNextPage = true;

			Action<bool> complete = null;
			// The handler removes itself and clears the flag before Refresh, because Refresh
			// returns at once while the flag is set.
			complete = hasNewRows =>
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
		/// Setting _disposed stops pending sweeps and page callbacks. The cached cells and table
		/// views are unbound before the fields are cleared.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				_disposed = true;
				for (var i = 0; i < _cellsMap.Count; i++)
					_cellsMap[i].Cell.UnbindFrameAndChildren();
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
