// Stand-in for the Android platform (Mono.Android): time and date pickers. Setting Hour or Minute
// to a new value raises TimeChanged and calls the time-changed listener, as Android does.
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public class TimePicker : FrameLayout
    {
        int _hour;
        int _minute;
        IOnTimeChangedListener _listener;

        public TimePicker(Context context) : base(context)
        {
        }

        /// <summary>
        /// The attribute set is ignored and not passed to the base constructor, unlike Android,
        /// which reads the picker's attributes from it.
        /// </summary>
        public TimePicker(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public event EventHandler<TimeChangedEventArgs> TimeChanged;

        /// <summary>0..23</summary>
        public int Hour
        {
            get => _hour;
            // There is no range check here. Android's setHour constrains the value to 0..23 first,
            // so in this stub an out-of-range hour reaches TimeChanged and the listener.
            set
            {
                if (value == _hour)
                    return;
                _hour = value;
                OnTimeChanged();
            }
        }

        public int Minute
        {
            get => _minute;
            // The minute is likewise unchecked, where Android's setMinute constrains it to 0..59.
            set
            {
                if (value == _minute)
                    return;
                _minute = value;
                OnTimeChanged();
            }
        }

        public bool Is24HourView { get; private set; }

        public void SetIs24HourView(Java.Lang.Boolean is24HourView) => Is24HourView = is24HourView != null && (bool)is24HourView;

        public void SetOnTimeChangedListener(IOnTimeChangedListener onTimeChangedListener) => _listener = onTimeChangedListener;

        void OnTimeChanged()
        {
            TimeChanged?.Invoke(this, new TimeChangedEventArgs(this, _hour, _minute));
            _listener?.OnTimeChanged(this, _hour, _minute);
        }

        public interface IOnTimeChangedListener : Android.Runtime.IJavaObject
        {
            void OnTimeChanged(TimePicker view, int hourOfDay, int minute);
        }

        public class TimeChangedEventArgs : EventArgs
        {
            public TimeChangedEventArgs(TimePicker view, int hourOfDay, int minute)
            {
                View = view;
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public TimePicker View { get; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    /// <summary>A date picker; Month is 0-based; MinDate/MaxDate are milliseconds since 1970 (UTC)
    /// and keep the date within them.</summary>
    public class DatePicker : FrameLayout
    {
        DateTime _date = DateTime.Today;
        long _minDate = ToMillis(new DateTime(1900, 1, 1));
        long _maxDate = ToMillis(new DateTime(2100, 12, 31));

        public DatePicker(Context context) : base(context)
        {
        }

        public int Year => _date.Year;

        public int Month => _date.Month - 1;

        public int DayOfMonth => _date.Day;

        public long MinDate
        {
            get => _minDate;
            set
            {
                _minDate = value;
                Clamp();
            }
        }

        public long MaxDate
        {
            get => _maxDate;
            set
            {
                _maxDate = value;
                Clamp();
            }
        }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            _date = new DateTime(year, month + 1, 1).AddDays(dayOfMonth - 1);
            Clamp();
        }

        void Clamp()
        {
            var millis = Math.Clamp(ToMillis(_date), _minDate, Math.Max(_minDate, _maxDate));
            _date = DateTime.UnixEpoch.AddMilliseconds(millis).Date;
        }

        static long ToMillis(DateTime date) => (long)(date - DateTime.UnixEpoch).TotalMilliseconds;
    }

    public class NumberPicker : LinearLayout
    {
        public NumberPicker(Context context) : base(context)
        {
        }
    }
}
