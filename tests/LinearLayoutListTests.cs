/*
 * Checks that a list frame bound to a LinearLayout places one cell per item between the table
 * header and footer made by the adapter setup. The cells keep in step with data and collection
 * changes until the frame is unbound.
 */
using System.Collections.ObjectModel;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace SolmeTix.Tests;

public class LinearLayoutListTests
{
    readonly AppCompatActivity _activity = new();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test registers the test view factory
    /// first.
    /// </summary>
    public LinearLayoutListTests() => Lists.Start();

    /// <summary>
    /// Made views carry no text, so the header and footer read as "top:" and "bottom:".
    /// </summary>
    static ListFrame<string> WithCells(ListFrame<string> frame) => frame.WithAdapter(setup =>
    {
        setup.CreateCellViewFunc = _ => new Lists.Cell();
        setup.CreateTableHeaderViewFunc = () => new Lists.Made("top");
        setup.CreateTableFooterViewFunc = () => new Lists.Made("bottom");
    });

    [Fact]
    public void LinearLayoutHoldsACellPerItemBetweenTableHeaderAndFooter()
    {
        MainLoop.Run(() =>
        {
            var frame = WithCells(new ListFrame<string>(new[] { "a", "b", "c" }));
            var layout = new LinearLayout(_activity);
            layout.BindFrame(frame);
            Assert.Equal(new[] { "top:", "a:First", "b:Middle", "c:Last", "bottom:" }, Lists.Rows(layout));
            frame.DataSource = new[] { "d" };
            // A new DataSource rebuilds all cells; a lone item is Single.
            Assert.Equal(new[] { "top:", "d:Single", "bottom:" }, Lists.Rows(layout));
        });
    }

    [Fact]
    public void CollectionChangesAddAndRemoveTheirOwnCellsUntilUnbound()
    {
        MainLoop.Run(() =>
        {
            var items = new ObservableCollection<string> { "a", "b" };
            var layout = new LinearLayout(_activity);
            layout.BindFrame(WithCells(new ListFrame<string>(items)));
            items.Insert(0, "x");
            items.Remove("x");
            Assert.Equal(new[] { "top:", "a:First", "b:Last", "bottom:" }, Lists.Rows(layout));
            items.Clear();
            Assert.Equal(new[] { "top:", "bottom:" }, Lists.Rows(layout));
            layout.UnbindFrame();
            items.Add("c");
            // Unbinding removes the rows and stops following the collection.
            Assert.Empty(Lists.Rows(layout));
        });
    }
}
