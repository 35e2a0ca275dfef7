/*
 * Checks how frames are bound to views and unbound from them. Binding writes frame values into the
 * view, and view edits flow back into the frame. Unbinding stops both directions, and binding a
 * view again replaces its earlier frame. Binders that declare RunsAfterTypes bind after the named
 * binder and unbind before it. Menu item binders that need an action view step aside when the item
 * has none.
 */
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using SolmeTix.Trimming;

namespace SolmeTix.Tests;

public class BindingTests
{
    [Fact]
    public void BindingCallsReachTheViewsOfAViewAndAnActivityAndUnbindingEndsThem()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            var root = new LinearLayout(activity);
            var title = new TextView(activity) { Id = 1 };
            var name = new EditText(activity) { Id = 2 };
            root.AddView(title);
            root.AddView(name);
            activity.SetContentView(root);
            var titleFrame = new TextFrame("Hello");
            var nameFrame = new TextEditorFrame("Ann");

            // The activity finds the child with Id 1 under its content view; the root finds the
            // child with Id 2 among its own children.
            activity.BindFrameToChildView(1, titleFrame);
            root.BindFrameToChildView(2, nameFrame);
            Assert.Equal("Hello", title.Text);
            Assert.Equal("Ann", name.Text);
            // Typing on the view reaches the frame, so "Ann" plus "a" becomes "Anna".
            name.Append("a");
            Assert.Equal("Anna", nameFrame.Text);

            // Unbinding the root also reaches the title, although the title was bound through the
            // activity. After this, neither "Bye" nor the typed "!" crosses over in either
            // direction.
            root.UnbindFrameAndChildren();
            titleFrame.Text = "Bye";
            name.Append("!");
            Assert.Equal("Hello", title.Text);
            Assert.Equal("Anna", nameFrame.Text);

            var page = new AppCompatActivity();
            var content = new TextView(page);
            page.SetContentView(content);
            var pageFrame = new TextFrame("Page");
            // Binding the activity itself puts the frame on its content view, and GetBindedFrame
            // hands back that same frame.
            page.BindFrame(pageFrame);
            Assert.Equal("Page", content.Text);
            Assert.Same(pageFrame, page.GetBindedFrame());

            page.UnbindFrame();
            pageFrame.Text = "Other";
            Assert.Equal("Page", content.Text);
            Assert.False(page.IsViewBinded());
        });
    }

    [Fact]
    public void AReboundViewFollowsItsNewFrameOnly()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            var view = new EditText(activity);
            var first = new TextEditorFrame("one");
            var second = new TextEditorFrame("two");

            view.BindFrame(first);
            // The second BindFrame replaces the first: changes to first are ignored, and view
            // edits go only to second.
            view.BindFrame(second);
            Assert.Equal("two", view.Text);

            first.Text = "changed";
            Assert.Equal("two", view.Text);
            view.Append("!");
            Assert.Equal("two!", second.Text);
            Assert.Equal("changed", first.Text);
            Assert.Same(second, view.GetBindedFrame());
        });
    }

    [Fact]
    public void UnbindingDetachesTheBindersSubscriptions()
    {
        MainLoop.Run(() =>
        {
            var toolbar = new AndroidX.AppCompat.Widget.Toolbar(new AppCompatActivity());
            var frame = new TextFrame("Title");
            toolbar.BindFrame(frame);
            // The title staying "Title" shows that unbinding removed the binder's listener on the
            // frame, not just the view's link.
            toolbar.UnbindFrame();
            frame.Text = "Other";
            Assert.Equal("Title", toolbar.Title);
        });
    }

    /// <summary>
    /// Records each Bind and Unbind call in order, so the binder ordering can be asserted.
    /// </summary>
    public class OrderFrame : Frame
    {
        public readonly List<string> Log = new();
    }

    /// <summary>
    /// Declares that SecondBinder must bind after FirstBinder.
    /// </summary>
    [RunsAfterTypes(typeof(FirstBinder))]
    class SecondBinder : BindingController<TextView, OrderFrame>
    {
        protected override void Bind() => Frame.Log.Add("bind second");

        protected override void Unbind() => Frame.Log.Add("unbind second");
    }

    class FirstBinder : BindingController<TextView, OrderFrame>
    {
        protected override void Bind() => Frame.Log.Add("bind first");

        protected override void Unbind() => Frame.Log.Add("unbind first");
    }

    [Fact]
    public void ABinderThatRunsAfterAnotherBindsAfterItAndUnbindsBeforeIt()
    {
        // Registered with the second binder first, so the expected log order comes from the
        // attribute and not from registration order.
        ReflectionTypes.Register(typeof(SecondBinder));
        ReflectionTypes.Register(typeof(FirstBinder));
        MainLoop.Run(() =>
        {
            var view = new TextView(new AppCompatActivity());
            var frame = new OrderFrame();
            view.BindFrame(frame);
            view.UnbindFrame();
            // Binding follows the declared order and unbinding runs in reverse.
            Assert.Equal(new[] { "bind first", "bind second", "unbind second", "unbind first" }, frame.Log);
        });
    }

    [Fact]
    public void MenuItemBindersThatNeedAnActionViewStandAsideWithoutOne()
    {
        MainLoop.Run(() =>
        {
            var menu = new AndroidX.AppCompat.Widget.Toolbar(new AppCompatActivity()).Menu;
            var searchItem = menu.Add(0, 1, 0, "Search");
            var checkItem = menu.Add(0, 2, 0, "Check");
            var search = new TextEditorFrame("query");
            var check = new CheckBoxFrame("Check", true) { State = FrameState.Disabled };

            // Neither item has an action view. The editor frame's text ends up as the item title,
            // and the check box frame only drives the enabled state.
            FrameBinder.Bind(searchItem, search);
            FrameBinder.Bind(checkItem, check);

            Assert.Equal("query", searchItem.TitleFormatted.ToString());
            Assert.False(checkItem.IsEnabled);
        });
    }
}
