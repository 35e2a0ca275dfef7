/*
 * Checks two-way binding of choice frames: a SelectorFrame with a Spinner, and a RadioGroupFrame
 * with a RadioGroup. Selection moves from view to frame and from frame to view.
 */
using Android.Widget;
using AndroidX.AppCompat.App;

namespace SolmeTix.Tests;

public class ChoiceTests
{
    [Fact]
    public void ASelectorFrameAndASpinnerFollowEachOther()
    {
        MainLoop.Run(() =>
        {
            var spinner = new Spinner(new AppCompatActivity());
            // The converter gives each item its display label. The spinner rows show "RED" and the
            // rest, while SelectedItem keeps the raw item.
            var frame = new SelectorFrame<string>(new[] { "red", "green", "blue" }, color => color.ToUpperInvariant());

            spinner.BindFrame(frame);
            var rows = Enumerable.Range(0, 3).Select(i => ((TextView)spinner.Adapter.GetDropDownView(i, null, spinner)).Text);
            Assert.Equal(new[] { "RED", "GREEN", "BLUE" }, rows);

            // Selecting position 1 sets SelectedItem to "green", and the spinner's shown child
            // displays the label "GREEN".
            spinner.SetSelection(1);
            Assert.Equal("green", frame.SelectedItem);
            Assert.Equal("GREEN", ((TextView)spinner.GetChildAt(0)).Text);

            frame.SelectedItemIndex = 2;
            Assert.Equal(2, spinner.SelectedItemPosition);
            Assert.Equal("BLUE", ((TextView)spinner.GetChildAt(0)).Text);
        });
    }

    [Fact]
    public void ARadioGroupFrameAndARadioGroupFollowEachOther()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            var group = new RadioGroup(activity);
            var buttons = Enumerable.Range(0, 3).Select(_ => new RadioButton(activity)).ToArray();
            foreach (var button in buttons)
                group.AddView(button);
            // SelectedItemIndex is the button's position in the group. Binding turns index 1 into
            // buttons[1].Id as the checked id.
            var frame = new RadioGroupFrame { SelectedItemIndex = 1 };

            group.BindFrame(frame);
            Assert.Equal(buttons[1].Id, group.CheckedRadioButtonId);
            buttons[2].PerformClick();
            Assert.Equal(2, frame.SelectedItemIndex);

            // Setting index 0 checks only the first button and unchecks the rest.
            frame.SelectedItemIndex = 0;
            Assert.Equal(new[] { true, false, false }, buttons.Select(b => b.Checked));
            Assert.Equal(buttons[0].Id, group.CheckedRadioButtonId);
        });
    }
}
