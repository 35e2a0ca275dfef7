/*
 * Checks date and time picking. Tapping an EditText bound to a DateTimeFrame first shows a
 * DatePickerDialog. Confirming it shows a CustomTimePickerDialog, and confirming that writes the
 * picked value into the frame and view. Cancelling at either step changes nothing and closes every
 * dialog opened. The time picker's Minute holds a step index, not minutes, and a theme added
 * through ExtendBy reaches the dialogs' contexts.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace SolmeTix.Tests;

public class DateTimeTests
{
    /// <summary>
    /// Supplies the theme id that the later asserts expect on both dialog contexts.
    /// </summary>
    class Theme : IDateTimePickerAdapter
    {
        public int? GetPickerTheme() => 42;
    }

    class TimeListener : Java.Lang.Object, TimePickerDialog.IOnTimeSetListener
    {
        public readonly List<(int, int)> Times = new();

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute) => Times.Add((hourOfDay, minute));
    }

    /// <summary>
    /// Returns the dialog shown most recently, the last entry in Dialog.Showing.
    /// </summary>
    static T Top<T>() where T : Dialog => (T)Dialog.Showing[^1];

    /// <summary>
    /// Clicks the given button of the dialog, as a user would.
    /// </summary>
    static void Press(Android.App.AlertDialog dialog, DialogButtonType button) => dialog.GetButton((int)button).PerformClick();

    [Fact]
    public void TappingADateTimeEditTextPicksADateThenATimeInMinuteSteps()
    {
        MainLoop.Run(() =>
        {
            var view = new EditText(new AppCompatActivity());
            // The last argument is the minute step, 15 here.
            var frame = new DateTimeFrame(new DateTime(2024, 3, 10, 8, 40, 0), 15);
            frame.ExtendBy<IDateTimePickerAdapter>(new Theme());
            view.BindFrame(frame);
            Assert.Equal("2024-03-10 08:40", view.Text);

            view.PerformClick();
            var date = Top<DatePickerDialog>();
            Assert.Equal(42, ((ContextThemeWrapper)date.Context).ThemeResId);
            // The picker counts months from zero, so March shows as 2.
            Assert.Equal((2024, 2, 10), (date.DatePicker.Year, date.DatePicker.Month, date.DatePicker.DayOfMonth));
            // Month 4 in zero-based counting is May, which is why the final value falls on the
            // first of May.
            date.DatePicker.UpdateDate(2024, 4, 1);
            Press(date, DialogButtonType.Positive);

            var time = Top<CustomTimePickerDialog>();
            Assert.Equal(42, ((ContextThemeWrapper)time.Context).ThemeResId);
            // Minute holds the step index: 40 / 15 = 2, with the remainder dropped.
            Assert.Equal((8, 2), (time.TimePicker.Hour, time.TimePicker.Minute));
            time.TimePicker.Hour = 17;
            // Step 3 means 3 × 15 = 45 minutes, which gives 17:45.
            time.TimePicker.Minute = 3;
            Press(time, DialogButtonType.Positive);

            Assert.DoesNotContain(Dialog.Showing, d => d == date || d == time);
            Assert.Equal(new DateTime(2024, 5, 1, 17, 45, 0), frame.Value);
            Assert.Equal("2024-05-01 17:45", view.Text);
        });
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CancellingEitherPickerLeavesTheFrame(bool inTimePicker)
    {
        MainLoop.Run(() =>
        {
            var view = new EditText(new AppCompatActivity());
            var frame = new DateTimeFrame(new DateTime(2024, 3, 10, 8, 40, 0));
            view.BindFrame(frame);
            // Counting dialogs before the click lets the later check prove that every dialog
            // opened here has closed.
            var before = Dialog.Showing.Count;

            view.PerformClick();
            var date = Top<DatePickerDialog>();
            if (inTimePicker)
            {
                Press(date, DialogButtonType.Positive);
                Press(Top<CustomTimePickerDialog>(), DialogButtonType.Negative);
            }
            else
            {
                Press(date, DialogButtonType.Negative);
            }

            Assert.Equal(before, Dialog.Showing.Count);
            Assert.Equal(new DateTime(2024, 3, 10, 8, 40, 0), frame.Value);
        });
    }

    [Fact]
    public void TheTimeDialogShowsMinuteStepsAndReportsMinutes()
    {
        MainLoop.Run(() =>
        {
            var listener = new TimeListener();
            var dialog = new CustomTimePickerDialog(new AppCompatActivity(), listener, 9, 37, 15, true);
            dialog.Show();
            // 37 minutes in 15-minute steps shows index 2.
            Assert.Equal((9, 2), (dialog.TimePicker.Hour, dialog.TimePicker.Minute));
            dialog.UpdateTime(10, 50);
            // 50 / 15 gives index 3.
            Assert.Equal((10, 3), (dialog.TimePicker.Hour, dialog.TimePicker.Minute));

            dialog.TimePicker.Minute = 1;
            // Index 1 is reported as 15 minutes, so the listener gets (10, 15).
            Press(dialog, DialogButtonType.Positive);
            Assert.Equal(new[] { (10, 15) }, listener.Times);
        });
    }

    [Fact]
    public void TheTimeDialogKeepsTheTimeFromItsMinimum()
    {
        MainLoop.Run(() =>
        {
            var listener = new TimeListener();
            var dialog = new CustomTimePickerDialog(new AppCompatActivity(), listener, 8, 30, 15, true);
            dialog.Show();

            // The bound is told in minutes and shown in steps.
            dialog.SetMinDate(new DateTime(2024, 1, 1, 10, 15, 0));
            // A minimum of 10:15 lies above the current 8:30, so the dialog moves the time up and
            // reports it at once.
            Assert.Equal(new[] { (10, 15) }, listener.Times);
            Assert.Equal((10, 1), (dialog.TimePicker.Hour, dialog.TimePicker.Minute));

            // Hour 9 would fall below the minimum, so the picker stays at 10 with step index 1.
            dialog.TimePicker.Hour = 9;
            Assert.Equal((10, 1), (dialog.TimePicker.Hour, dialog.TimePicker.Minute));
            // Index 3 is 10:45, which is above the minimum, so it is kept.
            dialog.TimePicker.Minute = 3;
            Assert.Equal((10, 3), (dialog.TimePicker.Hour, dialog.TimePicker.Minute));
            dialog.Dismiss();
        });
    }
}
