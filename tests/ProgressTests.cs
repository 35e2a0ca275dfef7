/*
 * Checks that a ProgressBarFrame drives a ProgressBar's Max and Progress, and that a SeekBar also
 * reports a user's drag back to the frame.
 */
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace SolmeTix.Tests;

public class ProgressTests
{
    /// <summary>
    /// Sends a synthetic touch at x with y 5, within the seek bar's height.
    /// </summary>
    static void Touch(View view, MotionEventActions action, float x) => view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, x, 5));

    [Fact]
    public void AProgressFrameShowsOnAProgressBarAndFollowsASeekBarDrag()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            var bar = new ProgressBar(activity);
            // Value 30 and maximum 200, as the next assertion reads.
            var frame = new ProgressBarFrame(30, 200);
            bar.BindFrame(frame);
            Assert.Equal((200, 30), (bar.Max, bar.Progress));
            frame.MaxValue = 150;
            frame.Value = 120;
            Assert.Equal((150, 120), (bar.Max, bar.Progress));

            var seek = new SeekBar(activity);
            // A 200 pixel width gives the drag positions a scale.
            seek.Layout(0, 0, 200, 10);
            var seekFrame = new ProgressBarFrame(10, 100);
            seek.BindFrame(seekFrame);
            seekFrame.Value = 20;
            Assert.Equal(20, seek.Progress);

            Touch(seek, MotionEventActions.Down, 100);
            Touch(seek, MotionEventActions.Move, 150);
            Touch(seek, MotionEventActions.Up, 150);
            // The drag ends at x 150 of 200, which is read as 75 of the maximum 100.
            Assert.Equal(75, seekFrame.Value);

            // Only the user's drag reaches the frame.
            seek.Progress = 5;
            Assert.Equal(75, seekFrame.Value);
        });
    }
}
