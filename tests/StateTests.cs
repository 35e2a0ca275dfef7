/*
 * Checks how a Frame drives a bound View. Its state sets Enabled and Visibility, and Selected is
 * copied across. A manual visibility callback takes hiding over from the view.
 */
using Android.App;
using Android.Views;

namespace SolmeTix.Tests;

public class StateTests
{
    [Fact]
    public void FrameStateShowsOnItsView()
    {
        MainLoop.Run(() =>
        {
            var frame = new Frame { State = FrameState.Disabled };
            var view = new View(Application.Context);
            view.BindFrame(frame);
            // Disabled turns the view off but leaves it visible.
            Assert.Equal((false, ViewStates.Visible), (view.Enabled, view.Visibility));

            frame.Selected = true;
            Assert.True(view.Selected);
            frame.State = FrameState.Hidden;
            Assert.Equal(ViewStates.Gone, view.Visibility);
            frame.State = FrameState.Main;
            Assert.Equal((true, ViewStates.Visible), (view.Enabled, view.Visibility));
        });
    }

    [Fact]
    public void ManualVisibilityLeavesHidingToTheApp()
    {
        MainLoop.Run(() =>
        {
            var calls = new List<(View, bool)>();
            var frame = new Frame().InjectManualControlledVisibility((v, visible) => calls.Add((v, visible)));
            var view = new View(Application.Context);
            view.BindFrame(frame);
            frame.State = FrameState.Hidden;
            // The callback receives the view with true and then false, and the view's own
            // Visibility is left untouched.
            Assert.Equal(new[] { (view, true), (view, false) }, calls);
            Assert.Equal(ViewStates.Visible, view.Visibility);
        });
    }
}
