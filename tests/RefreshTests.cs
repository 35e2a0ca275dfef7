/*
 * Checks that pulling a bound SwipeRefreshLayout starts the frame's refresh and that the spinner
 * clears when the refresh task ends, even with a failure. It also checks that an unbound layout
 * starts no refresh.
 */
using AndroidX.AppCompat.App;
using AndroidX.SwipeRefreshLayout.Widget;

namespace SolmeTix.Tests;

public class RefreshTests
{
    [Fact]
    public void PullStartsTheFramesRefreshAndItsEndClearsTheSpinnerUntilUnbound()
    {
        var done = new TaskCompletionSource<RefreshResultEnum>();
        var refreshes = 0;
        var frame = new RefreshableFrame(() =>
        {
            refreshes++;
            return done.Task;
        });
        var layout = MainLoop.Run(() =>
        {
            // Starts disabled, yet the pull below still starts a refresh.
            var layout = new SwipeRefreshLayout(new AppCompatActivity()) { Enabled = false };
            layout.BindFrame(frame);
            layout.PullToRefresh();
            Assert.True(layout.Refreshing);
            return layout;
        });
        done.SetResult(RefreshResultEnum.Failure);
        MainLoop.WaitFor(() => !layout.Refreshing);
        MainLoop.Run(() =>
        {
            layout.UnbindFrame();
            layout.PullToRefresh();
        });
        // Only the pull made while bound was counted.
        Assert.Equal(1, refreshes);
    }
}
