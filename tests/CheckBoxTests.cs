/*
 * Checks that a CheckBoxFrame and a CheckBox or Switch follow each other both ways: the frame's
 * text and checked state reach the view, and a click toggles the frame.
 */
using Android.Widget;
using AndroidX.AppCompat.App;

namespace SolmeTix.Tests;

public class CheckBoxTests
{
    [Fact]
    public void ACheckBoxFrameAndACheckBoxOrASwitchFollowEachOther()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            var box = new CheckBox(activity);
            var frame = new CheckBoxFrame("Remember me", false);

            box.BindFrame(frame);
            Assert.Equal(("Remember me", false), (box.Text, box.Checked));
            // The click flips the unchecked box to checked and writes true back into the frame.
            box.PerformClick();
            Assert.True(frame.Checked);
            frame.Checked = false;
            frame.Text = "Keep me signed in";
            Assert.Equal(("Keep me signed in", false), (box.Text, box.Checked));

            var toggle = new Switch(activity);
            // A null text still binds; only the checked state is asserted for the Switch.
            var toggleFrame = new CheckBoxFrame(null, true);
            toggle.BindFrame(toggleFrame);
            Assert.True(toggle.Checked);
            toggle.PerformClick();
            Assert.False(toggleFrame.Checked);
        });
    }
}
