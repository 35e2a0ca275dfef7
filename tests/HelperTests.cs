/*
 * Checks the helper extensions. FindAllViews walks the view tree depth first, and FindViewByType
 * returns the first match in that order or null. GetTopFragment returns the last fragment on the
 * back stack or null. ToJavaDate counts milliseconds since 1970 UTC, and WithAdapter gives list
 * and selector frames their adapters.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using SolmeTix.Presentation.Bindings.Selector;

namespace SolmeTix.Tests;

public class HelperTests
{
    [Fact]
    public void FindViewsWalkTheTreeDepthFirst()
    {
        MainLoop.Run(() =>
        {
            var root = new LinearLayout(Application.Context);
            var inner = new FrameLayout(Application.Context);
            var first = new TextView(Application.Context);
            var second = new EditText(Application.Context);
            var third = new TextView(Application.Context);
            inner.AddView(first);
            inner.AddView(second);
            root.AddView(inner);
            root.AddView(third);
            // Depth first, inner's children come before third, the root's later child. EditText
            // counts as a TextView, so second is included.
            Assert.Equal(new[] { first, second, third }, root.FindAllViews<TextView>());
            // Searching for EditText skips first, a plain TextView, and returns second.
            Assert.Same(second, root.FindViewByType<EditText>());
            Assert.Null(root.FindViewByType<ImageView>());
        });
    }

    [Fact]
    public void TopFragmentIsTheLastOneOnTheBackStack()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            // With nothing on the back stack, the result is null.
            Assert.Null(activity.GetTopFragment());
            var manager = activity.SupportFragmentManager;
            var top = new AndroidX.Fragment.App.Fragment();
            manager.BeginTransaction().Add(0, new AndroidX.Fragment.App.Fragment(), "list").AddToBackStack("list").Commit();
            manager.BeginTransaction().Add(0, top, "detail").AddToBackStack("detail").Commit();
            Assert.Same(top, activity.GetTopFragment());
        });
    }

    [Fact]
    public void ToJavaDateCountsMillisecondsSince1970()
    {
        // One day is 86,400,000 ms; adding 123 ms gives 86,400,123.
        Assert.Equal(86_400_123L, new DateTime(1970, 1, 2, 0, 0, 0, 123, DateTimeKind.Utc).ToJavaDate().Time);
    }

    [Fact]
    public void WithAdapterGivesTheListAndSelectorTheirAdapters()
    {
        MainLoop.Run(() =>
        {
            var bound = new List<object>();
            // The callback sets how cells are made and bound. The bind step here only records each
            // item.
            var list = new ListFrame<string>(new[] { "a", "b" }).WithAdapter(adapter =>
            {
                adapter.CreateCellViewFunc = style => new EditText(Application.Context);
                adapter.BindCellViewFunc = args => bound.Add(args.Item);
            });
            var listView = new ListView(Application.Context);
            listView.BindFrame(list);
            Assert.Equal(new[] { "a", "b" }, bound);
            // The cell at position 1 is an EditText from CreateCellViewFunc and shows its item
            // "b".
            Assert.Equal("b", Assert.IsType<EditText>(listView.GetChildAt(1)).Text);

            var activity = new Activity();
            var selector = new SelectorFrame<string>(new[] { "x" });
            var spinnerAdapter = new DefaultSpinnerAdapter(selector, activity);
            var spinner = new Spinner(activity);
            // Given an adapter instance, WithAdapter makes the spinner use that exact adapter.
            spinner.BindFrame(selector.WithAdapter(spinnerAdapter));
            Assert.Same(spinnerAdapter, spinner.Adapter);
        });
    }
}
