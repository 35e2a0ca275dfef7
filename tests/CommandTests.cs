/*
 * Checks menu item and view binding for command-like frames. A CommandFrame runs from a button
 * click and from a menu item action, and stops running once disabled. A frame's state sets a menu
 * item's visibility and enabled flag. A CheckBoxFrame is bound two ways through the check box set
 * as a menu item's action view, until the item is unbound.
 */
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;

namespace SolmeTix.Tests;

public class CommandTests
{
    [Fact]
    public void ACommandFrameRunsFromAViewClickAndAMenuItemClick()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            var runs = 0;
            var frame = new CommandFrame(() => runs++);
            var button = new Button(activity);
            var menu = new Toolbar(activity).Menu;
            var item = menu.Add(0, 5, 0, "Run");

            button.BindFrame(frame);
            FrameBinder.Bind(item, frame);
            button.PerformClick();
            menu.PerformIdentifierAction(5, MenuPerformFlags.None);
            // One run comes from the button and one from the menu item.
            Assert.Equal(2, runs);

            // The Disabled state disables the item, and performing its action no longer runs the
            // command, so the count stays 2.
            frame.State = FrameState.Disabled;
            Assert.False(item.IsEnabled);
            menu.PerformIdentifierAction(5, MenuPerformFlags.None);
            Assert.Equal(2, runs);
        });
    }

    [Fact]
    public void AMenuItemShowsItsFramesVisibilityAndEnabledState()
    {
        MainLoop.Run(() =>
        {
            var item = new Toolbar(new AppCompatActivity()).Menu.Add(0, 1, 0, "Edit");
            // Hidden makes the item invisible. Disabled makes it visible but not enabled, and Main
            // makes it both visible and enabled.
            var frame = new TextFrame("Edit") { State = FrameState.Hidden };

            FrameBinder.Bind(item, frame);
            Assert.False(item.IsVisible);
            frame.State = FrameState.Disabled;
            Assert.Equal((true, false), (item.IsVisible, item.IsEnabled));
            frame.State = FrameState.Main;
            Assert.Equal((true, true), (item.IsVisible, item.IsEnabled));
        });
    }

    [Fact]
    public void ACheckBoxFrameAndTheCheckBoxOfAMenuItemFollowEachOther()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            var item = new Toolbar(activity).Menu.Add(0, 1, 0, "Wi-Fi");
            var box = new CheckBox(activity);
            // The binder drives this action view, not the item's own check mark.
            item.SetActionView(box);
            var frame = new CheckBoxFrame("Wi-Fi", true);

            FrameBinder.Bind(item, frame);
            Assert.True(box.Checked);
            box.PerformClick();
            Assert.False(frame.Checked);
            frame.Checked = true;
            Assert.True(box.Checked);

            // Showing an unknown state unchecks the box without writing back into the frame.
            frame.Checked = null;
            Assert.False(box.Checked);
            Assert.Null(frame.Checked);

            // After unbinding, the click no longer reaches the frame, so Checked stays null.
            FrameBinder.Unbind(item);
            box.PerformClick();
            Assert.Null(frame.Checked);
        });
    }
}
