/*
 * Checks the RecyclerView binder with the shared Lists helpers. It covers sectioned rows, clicks
 * and long clicks that report only items, selection shown on the matching row, scroll queries and
 * offsets, category changes, virtual-footer paging and collection changes.
 */
using System.Collections.ObjectModel;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;

namespace SolmeTix.Tests;

public class RecyclerViewTests
{
    readonly AppCompatActivity _activity = new();

    public RecyclerViewTests() => Lists.Start();

    /// <summary>
    /// A RecyclerView lays out no rows without a layout manager, so each test view gets a linear
    /// one.
    /// </summary>
    RecyclerView NewRecycler()
    {
        var view = new RecyclerView(_activity);
        view.SetLayoutManager(new LinearLayoutManager(_activity));
        return view;
    }

    [Fact]
    public void RecyclerViewShowsSectionsAndReportsClicksAndLongClicksOfItems()
    {
        MainLoop.Run(() =>
        {
            var frame = Lists.Sectioned("a1", "a2", "b1");
            frame.SelectedItemsIndexes = new[] { 1 };
            var clicked = new List<string>();
            frame.ItemClicked += clicked.Add;
            frame.ItemLongClicked += x => clicked.Add("long " + x);
            var view = NewRecycler();
            view.BindFrame(frame);
            Assert.Equal(new[] { "header:a", "a1", "a2", "footer:a", "header:b", "b1", "footer:b" }, Lists.Rows(view));
            view.GetChildAt(5).PerformClick();
            // A long click on an item row is handled and returns true; on the header row below, it
            // returns false.
            Assert.True(view.GetChildAt(2).PerformLongClick());
            // Row 4 is b's header, so its click reports nothing.
            view.GetChildAt(4).PerformClick();
            Assert.False(view.GetChildAt(4).PerformLongClick());
            Assert.Equal(new[] { "b1", "long a2" }, clicked);
            frame.SelectedItemsIndexes = new[] { 2 };
            // Only b1's row, row 5, is selected.
            Assert.Equal(new[] { 5 }, Enumerable.Range(0, view.ChildCount).Where(i => view.GetChildAt(i).Selected));
        });
    }

    [Fact]
    public void ScrollManagerMapsItemsToRowsPastHeaders()
    {
        MainLoop.Run(() =>
        {
            var frame = Lists.Sectioned("a1", "a2", "b1");
            var view = NewRecycler();
            view.BindFrame(frame);
            var scroll = frame.As<IScrollManager>();
            // The item z is not in the list, so it is not visible.
            Assert.True(scroll.IsItemVisible("b1"));
            Assert.False(scroll.IsItemVisible("z"));
            Assert.Equal(new object[] { "a1", "a2", "b1" }, scroll.GetVisibleItems());
            view.Layout(0, 0, 100, 300);
            // A 300 pixel tall view leaves no room to scroll.
            Assert.Equal(0f, scroll.MaxScrollOffset);
            // The list scrolls its content, not itself.
            scroll.ScrollToOffsetAnimated(40, 0.2f);
            scroll.ScrollToOffsetAnimated(100, 0.2f);
            // The second call wins; the offset reads 100 even though the maximum is 0.
            Assert.Equal(100f, scroll.ScrollOffset);
            scroll.ScrollOffset = 30;
            Assert.Equal(30f, scroll.ScrollOffset);

            // Rows not laid out yet: nothing is visible.
            var items = new List<string>();
            var late = new ListFrame<string>(items);
            // Bound while empty; the item added later has no row yet.
            NewRecycler().BindFrame(late);
            items.Add("x");
            Assert.Empty(late.As<IScrollManager>().GetVisibleItems());
        });
    }

    [Fact]
    public void AnItemWhoseCategoryChangesIsBoundInItsNewSection()
    {
        MainLoop.Run(() =>
        {
            var categories = new Dictionary<string, string> { ["p"] = "A", ["q"] = "A", ["r"] = "B" };
            // Categories come from the dictionary, which is changed below before the DataSource is
            // reassigned.
            var frame = new ListFrame<string>(new[] { "p", "q", "r" }) { CategorySelector = x => categories[x] }
                .WithAdapter(setup => setup.CreateCellViewFunc = _ => new Lists.Cell());
            var view = NewRecycler();
            view.BindFrame(frame);
            categories["q"] = "B";
            // A fresh array makes the frame regroup; the recycler needs no separate refresh.
            frame.DataSource = frame.DataSource.ToArray();
            // Section header and footer rows read as their category.
            Assert.Equal(new[] { "A", "p:Single", "A", "B", "q:First", "r:Last", "B" }, Lists.Rows(view));
        });
    }

    [Fact]
    public void VirtualFooterWhileEnabledRequestsOnePageAtATimeAndShowsItsRows()
    {
        var items = new List<string> { "a" };
        var pages = new List<TaskCompletionSource<bool>>();
        // Each load request adds a pending page, to be completed by hand.
        var paging = new VirtuallyScrollableFrame(() =>
        {
            pages.Add(new TaskCompletionSource<bool>());
            return pages[^1].Task;
        }) { Enabled = true };
        var view = MainLoop.Run(() =>
        {
            var frame = new ListFrame<string>(items);
            var view = NewRecycler();
            view.BindFrame(frame);
            // Added after binding: its current state shows at once.
            frame.ExtendBy(paging);
            Assert.Equal(new[] { "a", "virtualfooter:" }, Lists.Rows(view));
            // Showing the footer requests the single page.
            view.GetAdapter().NotifyDataSetChanged();
            Assert.Single(pages);
            items.Add("b");
            // The loaded page adds b; the footer stays while paging is enabled.
            pages[0].SetResult(true);
            return view;
        });
        // Waited for outside Run, since the rows change only after that action returns.
        MainLoop.WaitFor(() => Lists.Rows(view).SequenceEqual(new[] { "a", "b", "virtualfooter:" }));
    }

    [Fact]
    public void CollectionChangesReachTheRowsAndReusedCellsFollowTheirNewItemOnly()
    {
        var items = new ObservableCollection<TextFrame> { new("a"), new("b") };
        var first = items[0];
        MainLoop.Run(() =>
        {
            var frame = new ListFrame<TextFrame>(items).WithAdapter(setup => setup.CreateCellViewFunc = _ => new TextView(_activity));
            var view = NewRecycler();
            view.BindFrame(frame);
            items.RemoveAt(0);
            items.Add(new TextFrame("c"));
            // The removed item's text change does not reach the reused row.
            first.Text = "changed";
            Assert.Equal(new[] { "b", "c" }, Lists.Rows(view));
        });
    }
}
