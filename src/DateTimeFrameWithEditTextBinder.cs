using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System;

namespace SolmeTix
{
    /// <summary>
    /// Shows a date-time frame in an EditText. Touching it opens a date picker, then a time picker
    /// in the frame's minute steps; the chosen value reaches the frame through
    /// ISlideDateTimeListener, and a cancel in either picker leaves the frame as it was.
    /// </summary>
    [RunsAfterTypes(typeof(TextFrameWithTextViewBinder))]
    public class DateTimeFrameWithEditTextBinder : BindingController<EditText, IDateTimeFrame>, ISlideDateTimeListener
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.DisplayText), UpdateText);
            UpdateText();
            View.Click += OnViewClick;
        }

        protected override void Unbind()
        {
            View.Click -= OnViewClick;
            base.Unbind();
        }

        private void UpdateText()
        {
            View.Text = Frame.DisplayText;
        }

        private void OnViewClick(object sender, EventArgs e)
        {
            // Null means no theme, so the pickers keep their default look.
            var theme = Frame.As<IDateTimePickerAdapter>()?.GetPickerTheme();
            var context = theme == null ? View.Context : new ContextThemeWrapper(View.Context, theme.Value);
            var initial = Frame.Value ?? DateTime.Now;

            var dateDialog = new DatePickerDialog(context, (s, args) => ShowTimePicker(context, args.Date, initial), initial.Year, initial.Month - 1, initial.Day);
            dateDialog.CancelEvent += (s, args) => OnDateTimeCancel();
            dateDialog.Show();
        }

        private void ShowTimePicker(Context context, DateTime date, DateTime initial)
        {
            var listener = new TimeSetListener((hour, minute) => OnDateTimeSet(date.Date.AddHours(hour).AddMinutes(minute)));
            var timeDialog = new CustomTimePickerDialog(context, listener, initial.Hour, initial.Minute, Frame.MinutesInterval, Android.Text.Format.DateFormat.Is24HourFormat(context));
            timeDialog.CancelEvent += (s, args) => OnDateTimeCancel();
            timeDialog.Show();
        }

        public void OnDateTimeSet(DateTime date)
        {
            Frame.Value = date;
        }

        public void OnDateTimeCancel()
        {
        }

        private class TimeSetListener : Java.Lang.Object, TimePickerDialog.IOnTimeSetListener
        {
            private readonly Action<int, int> _onTimeSet;

            public TimeSetListener(Action<int, int> onTimeSet)
            {
                _onTimeSet = onTimeSet;
            }

            public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
            {
                _onTimeSet(hourOfDay, minute);
            }
        }
    }
}
