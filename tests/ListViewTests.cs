/*
 * Checks the list binders for ListView and GridView. It covers section headers and footers from
 * the view factory or adapter setup, item clicks and checked rows mapped past header rows,
 * category changes, scroll mapping, bottom stacking, paging through a virtual footer, and
 * collection changes. Lists holds what these and the other list tests share: a view factory whose
 * views show the kind they were made for, a cell that records what it is bound to, and Rows, which
 * reads a list's children as text.
 */
using System.Collections.ObjectModel;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace SolmeTix.Tests;

/// <summary>
/// What the list tests share: the app's view factory (section header, footer and virtual footer
/// views), a bindable cell, and the rows a list view shows, read as text.
/// </summary>
static class Lists
{
    public class AppModule : Module
    {
        /// <summary>
        /// Replaces the registered IViewFactory, so every view the binders ask the factory for is a
        /// Made of the requested kind.
        /// </summary>
        public override void RegisterServices(ICompositionBatch batch) => batch.Replace<IViewFactory>(() => new Factory());
    }

    class Factory : IViewFactory
    {
        /// <summary>
        /// Ignores style; the kind is what Rows prints, such as "header" or "footer".
        /// </summary>
        public object CreateView(string style, string kind) => new Made(kind);
    }

    /// <summary>A view the app made; its text is the category bound to it.</summary>
    public class Made : TextView
    {
        public readonly string Kind;

        /// <summary>
        /// Each Made takes its own new activity as context.
        /// </summary>
        public Made(string kind) : base(new AppCompatActivity()) => Kind = kind;
    }

    public class Cell : BindableCell<string>
    {
        /// <summary>
        /// Item and Position hold the last Bind; Rows prints them as "item:position".
        /// </summary>
        public string Item;
        public ItemPositionEnum Position;

        public Cell() : base(new AppCompatActivity())
        {
        }

        public override View CreateContentView() => new TextView(Context);

        public override void Bind(string item, ItemPositionEnum position) => (Item, Position) = (item, position);

        /// <summary>
        /// Clears only Item; Position keeps its last value.
        /// </summary>
        public override void Unbind() => Item = null;
    }

    /// <summary>
    /// Runs the bootstrapper with the test module on the main looper, after the run MainLoop makes
    /// when it starts.
    /// </summary>
    public static void Start() => MainLoop.Run(() => Bootstrapper.Run(new AppModule()));

    /// <summary>
    /// Groups items by first character: "a1" and "a2" fall in "a", and "b1" in "b".
    /// </summary>
    public static ListFrame<string> Sectioned(params string[] items) => new(items) { CategorySelector = x => x[..1] };

    /// <summary>Made views as "kind:text", cells as "item:position", other views by their bound frame.</summary>
    public static string[] Rows(ViewGroup list) => Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i) switch
    {
        Made made => $"{made.Kind}:{made.Text}",
        Cell cell => $"{cell.Item}:{cell.Position}",
        TextView text => text.Text,
        var view => view.GetBindedFrame()?.ToString() ?? view.GetType().Name,
    }).ToArray();
}

public class ListViewTests
{
    readonly AppCompatActivity _activity = new();

    public ListViewTests() => Lists.Start();

    [Fact]
    public void ListViewShowsSectionsFromTheAppsViewFactoryAndReportsTappedItems()
    {
        MainLoop.Run(() =>
        {
            var frame = Lists.Sectioned("a1", "a2", "b1");
            var clicked = new List<string>();
            frame.ItemClicked += clicked.Add;
            var list = new ListView(_activity);
            list.BindFrame(frame);
            // Each section gets its own header and footer. Default cells are TextViews showing the
            // item, so a1 sits at row 1 and b1 at row 5.
            Assert.Equal(new[] { "header:a", "a1", "a2", "footer:a", "header:b", "b1", "footer:b" }, Lists.Rows(list));
            list.PerformItemClick(list.GetChildAt(5), 5, 5);
            // Row 4 is b's header, so clicking it reports nothing.
            list.PerformItemClick(list.GetChildAt(4), 4, 4);
            Assert.Equal(new[] { "b1" }, clicked);
        });
    }

    [Fact]
    public void CustomAdapterCellsGetTheirItemAndPlaceInSectionBetweenTableHeaderAndFooter()
    {
        MainLoop.Run(() =>
        {
            var frame = new ListFrame<string>(new[] { "a1", "a2", "a3", "b1", "x", "y" })
            {
                // One-character items get a null category.
                CategorySelector = x => x.Length > 1 ? x[..1] : null,
            }.WithAdapter(setup =>
            {
                setup.CreateCellViewFunc = _ => new Lists.Cell();
                setup.CreateSectionHeaderViewFunc = category => new Lists.Made("h");
                setup.CreateTableHeaderViewFunc = () => new Lists.Made("top");
                setup.CreateTableFooterViewFunc = () => new Lists.Made("bottom");
            });
            var grid = new GridView(_activity);
            grid.BindFrame(frame);
            // Items of a null category form a section with neither header nor footer; footers the
            // app does not make are empty views bound to their category.
            Assert.Equal(new[]
            {
                "top:", "h:a", "a1:First", "a2:Middle", "a3:Last", "a", "h:b", "b1:Single", "b", "x:First", "y:Last", "bottom:",
            }, Lists.Rows(grid));
            // A reused row keeps the item it takes after a new layout, as its cell lets go in Unbind.
            ((BaseAdapter)grid.Adapter).NotifyDataSetChanged();
            // Row 2 comes after the "top" table header and a's section header.
            Assert.Equal("a1:First", Lists.Rows(grid)[2]);
        });
    }

    [Fact]
    public void TypedAdapterBindsTypedItemsAndFallsBackToTheDefaultViews()
    {
        MainLoop.Run(() =>
        {
            var categories = new List<string>();
            // Cells are bound through BindCellViewAction, here with the item upper-cased. Header
            // and footer views come from the view factory, since no creator is set for them.
            var frame = Lists.Sectioned("a1", "a2").WithAdapter(new ListFrameToListViewAdapter<string>
            {
                CreateCellViewFunc = _ => new Lists.Cell(),
                BindCellViewAction = args => ((Lists.Cell)args.Cell).Bind(args.Item.ToUpper(), args.PositionInSection),
                BindSectionHeaderViewAction = (view, category) => categories.Add(category),
            });
            var list = new ListView(_activity);
            list.BindFrame(frame);
            Assert.Equal(new[] { "header:a", "A1:First", "A2:Last", "footer:a" }, Lists.Rows(list));
            // The header bind action runs once, for the only section.
            Assert.Equal(new[] { "a" }, categories);
        });
    }

    [Fact]
    public void SelectedIndexesCheckTheirRowsPastHeadersAndTapsUpdateThem()
    {
        MainLoop.Run(() =>
        {
            var frame = Lists.Sectioned("a1", "a2", "b1");
            // Index 1 is a2, which is row 2 once a's header row is counted.
            frame.SelectedItemsIndexes = new[] { 1 };
            int[] seen = null;
            // The selection is read inside ItemClicked, so the assertions show it is already
            // updated when the event fires.
            frame.ItemClicked += _ => seen = frame.SelectedItemsIndexes;
            var list = new ListView(_activity) { ChoiceMode = ChoiceMode.Multiple };
            list.BindFrame(frame);
            Assert.True(list.IsItemChecked(2));
            frame.SelectedItemsIndexes = new[] { 2 };
            Assert.False(list.IsItemChecked(2));
            // Index 2 is b1 at row 5; the earlier row is unchecked.
            Assert.True(list.IsItemChecked(5));
            // Row 1 is a1, index 0, which is added to the selection.
            list.PerformItemClick(list.GetChildAt(1), 1, 1);
            Assert.Equal(new[] { 0, 2 }, seen);
            // A row the user unchecks leaves the selection.
            list.PerformItemClick(list.GetChildAt(1), 1, 1);
            Assert.Equal(new[] { 2 }, seen);
        });
    }

    [Fact]
    public void AnItemWhoseCategoryChangesIsBoundInItsNewSection()
    {
        MainLoop.Run(() =>
        {
            // Both frames below share this dictionary, so moving q to B reaches both of them.
            var categories = new Dictionary<string, string> { ["p"] = "A", ["q"] = "A", ["r"] = "B" };
            ListFrame<string> NewFrame() => new ListFrame<string>(new[] { "p", "q", "r" }) { CategorySelector = x => categories[x] }
                .WithAdapter(setup => setup.CreateCellViewFunc = _ => new Lists.Cell());
            var frame = NewFrame();
            var bound = new ListView(_activity);
            bound.BindFrame(frame);
            // The section adapter an app can set on a list view itself.
            var own = new ListView(_activity);
            var adapter = new ListFrameDataSourceAdapter(NewFrame(), own);
            own.Adapter = adapter;

            categories["q"] = "B";
            // Assigning a fresh array makes the bound frame regroup its items.
            frame.DataSource = frame.DataSource.ToArray();
            // This adapter's frame has no DataSource change, so the adapter is refreshed and
            // notified directly.
            adapter.Refresh();
            adapter.NotifyDataSetChanged();
            // Section header and footer rows read as their category; q now opens section B as
            // First.
            var rows = new[] { "A", "p:Single", "A", "B", "q:First", "r:Last", "B" };
            Assert.Equal(rows, Lists.Rows(bound));
            Assert.Equal(rows, Lists.Rows(own));
        });
    }

    [Fact]
    public void ScrollManagerMapsItemsToRowsPastHeaders()
    {
        MainLoop.Run(() =>
        {
            var frame = Lists.Sectioned("a1", "a2", "b1");
            var list = new ListView(_activity);
            list.BindFrame(frame);
            var scroll = frame.As<IScrollManager>();
            scroll.ScrollToItem("b1", ScrollPosition.Top, false);
            // Row 5 comes after a's header, both a rows, a's footer and b's header.
            Assert.Equal(5, list.SelectedItemPosition);
            Assert.True(scroll.IsItemVisible("a2"));
            Assert.False(scroll.IsItemVisible("z"));
            // Only items are listed, not header or footer rows.
            Assert.Equal(new object[] { "a1", "a2", "b1" }, scroll.GetVisibleItems());
        });
    }

    [Fact]
    public void StackFromBottomReversesTheRowsAndTheIndexConversions()
    {
        MainLoop.Run(() =>
        {
            var frame = Lists.Sectioned("a1", "a2", "b1");
            // Its load task never completes, so no page load finishes during the test.
            frame.ExtendBy(new VirtuallyScrollableFrame(() => new TaskCompletionSource<bool>().Task) { Enabled = true });
            frame.SelectedItemsIndexes = new[] { 0 };
            var list = new ListView(_activity) { StackFromBottom = true, ChoiceMode = ChoiceMode.Multiple };
            list.BindFrame(frame);
            Assert.Equal(new[] { "virtualfooter:", "footer:b", "b1", "header:b", "footer:a", "a2", "a1", "header:a" }, Lists.Rows(list));
            // a1 is row 1 before reversal; with eight rows it becomes 8 - 1 - 1 = 6.
            Assert.True(list.IsItemChecked(6));
            var scroll = frame.As<IScrollManager>();
            scroll.ScrollToItem("a2", ScrollPosition.Top, false);
            Assert.Equal(5, list.SelectedItemPosition);
            // The index form reverses as Count - 1 - index, without the header conversion.
            scroll.ScrollToItem(3, ScrollPosition.Top, false);
            // The index 3 becomes 8 - 1 - 3 = 4.
            Assert.Equal(4, list.SelectedItemPosition);
        });
    }

    [Fact]
    public void VirtualFooterWhileEnabledRequestsOnePageAtATimeAndShowsItsRows()
    {
        var items = new List<string> { "a", "b" };
        var pages = new List<TaskCompletionSource<bool>>();
        // Each load request adds a pending page, so pages counts the requests, and each page is
        // completed by hand.
        var paging = new VirtuallyScrollableFrame(() =>
        {
            pages.Add(new TaskCompletionSource<bool>());
            return pages[^1].Task;
        }) { Enabled = true };
        // Returns the list so the waits below can run outside Run, since the rows change only
        // after the action returns.
        var list = MainLoop.Run(() =>
        {
            var frame = new ListFrame<string>(items);
            var list = new ListView(_activity);
            list.BindFrame(frame);
            // Added after binding: the binder follows the frame's extensions.
            frame.ExtendBy(paging);
            Assert.Equal(new[] { "a", "b", "virtualfooter:" }, Lists.Rows(list));
            ((BaseAdapter)list.Adapter).NotifyDataSetChanged();
            // Showing the footer requested one page, and no second request is made while that one
            // is pending.
            Assert.Single(pages);
            items.Add("c");
            // The completed page, with c added, rebuilds the rows, and the footer, still shown,
            // asks for the next page.
            pages[0].SetResult(true);
            return list;
        });
        MainLoop.WaitFor(() => Lists.Rows(list).Length == 4);
        MainLoop.Run(() =>
        {
            Assert.Equal(new[] { "a", "b", "c", "virtualfooter:" }, Lists.Rows(list));
            Assert.Equal(2, pages.Count);
            // Rows are rebuilt once the page in flight is loaded.
            paging.Enabled = false;
            pages[1].SetResult(false);
        });
        // With paging off, the footer row is dropped.
        MainLoop.WaitFor(() => Lists.Rows(list).SequenceEqual(new[] { "a", "b", "c" }));
    }

    [Fact]
    public void CollectionChangesReachTheRowsAndReusedCellsFollowTheirNewItemOnly()
    {
        // The items are frames, and the rows show their text.
        var items = new ObservableCollection<TextFrame> { new("a"), new("b"), new("c") };
        var first = items[0];
        MainLoop.Run(() =>
        {
            var frame = new ListFrame<TextFrame>(items).WithAdapter(setup => setup.CreateCellViewFunc = _ => new TextView(_activity));
            var list = new ListView(_activity);
            list.BindFrame(frame);
            items.RemoveAt(0);
            items.Add(new TextFrame("d"));
            // The removed item's change does not reach the row that held it.
            first.Text = "changed";
            Assert.Equal(new[] { "b", "c", "d" }, Lists.Rows(list));
            list.UnbindFrame();
            items.Add(new TextFrame("e"));
            // After unbinding, the rows are removed and collection changes no longer add any.
            Assert.Equal(0, list.ChildCount);
        });
    }
}
