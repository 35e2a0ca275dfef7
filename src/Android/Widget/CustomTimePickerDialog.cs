/*
 * This is a time picker dialog whose minute wheel moves in fixed steps. The picker holds a step
 * index, and ToPickerMinute and FromPickerMinute convert between that index and real minutes on
 * every read and write. When the interval is positive, the constructor uses reflection to replace
 * the platform picker's delegate with a spinner one. On attach, the dialog finds its picker view,
 * restores the cached time and subscribes to time changes, which clamp the selection to the
 * min/max bounds. The positive button reports the converted time to the listener stored here,
 * because the base dialog is given none.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Java.Lang;
using Java.Lang.Reflect;

using JavaClass = Java.Lang.Class;

namespace Android.Widget
{
    public class CustomTimePickerDialog : TimePickerDialog
    {
        /// <summary>
        /// Zero means no stepping, and both conversions then pass minutes through unchanged.
        /// </summary>
        private int _minutesInterval;

        /// <summary>
        /// Changing this only affects conversions made afterwards; the picker's current index is
        /// not recomputed.
        /// </summary>
        public int MinutesInterval
        {
            get => _minutesInterval;
            set
            {
                if (_minutesInterval == value)
                {
                    return;
                }

                _minutesInterval = value;
            }
        }

        /// <summary>
        /// The listener is kept here instead of being handed to the base constructor, so OnClick
        /// alone decides which minute value it receives.
        /// </summary>
        private TimePickerDialog.IOnTimeSetListener mTimeSetListener;
        public TimePicker TimePicker
        {
            get;

            private set;
        }
        /// <summary>
        /// Only Hour and Minute of these bounds are compared, so the default window spans 00:00 to
        /// 23:59.
        /// </summary>
        DateTime _minDate = new DateTime(DateTime.Now.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        DateTime _maxDate = new DateTime(DateTime.Now.Year, 1, 1, 23, 59, 59, DateTimeKind.Utc);

        /// <summary>
        /// This is the last known time in real minutes, kept so it can be replayed once the picker
        /// is found on attach and checked against bounds set later.
        /// </summary>
        int? _currentHour;
        int? _currentMinute;
        public CustomTimePickerDialog(Context context, TimePickerDialog.IOnTimeSetListener listener, int hourOfDay, int minute, int minutesINterval, bool is24HourView) : base(context, null, hourOfDay, minute, is24HourView)
        {
            mTimeSetListener = listener;
            _minutesInterval = minutesINterval;
            _currentHour = hourOfDay;
            _currentMinute = minute;

            if (_minutesInterval > 0)
            {
                // The minute passed here is already a step index: minute 37 with interval 15 gives
                // 2.
                TryFixSpinner(context, hourOfDay, minute / _minutesInterval, is24HourView);
            }
        }

        public override void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            // The time is cached before the null check, so a call made before the picker is found
            // still takes effect when OnAttachedToWindow replays it.
            _currentHour = hourOfDay;
            _currentMinute = minuteOfHour;

            if (TimePicker == null)
            {
                return;
            }

            TimePicker.Hour = hourOfDay;
            TimePicker.Minute = ToPickerMinute(minuteOfHour);
        }

        public override void OnClick(IDialogInterface dialog, int which)
        {
            // Negative cancels the dialog. Positive converts the index back to minutes, so index 3
            // with interval 10 reports 30. Any other button does nothing.
            switch (which)
            {
                case (int)DialogButtonType.Negative:
                    Cancel();
                    break;
                case (int)DialogButtonType.Positive:
                    if (mTimeSetListener != null)
                    {
                        mTimeSetListener.OnTimeSet(TimePicker, TimePicker.Hour, FromPickerMinute(TimePicker.Minute));
                    }

                    break;
            }
        }

        public override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            try
            {
                // This looks up the platform's own picker id. If the lookup fails, the exception
                // is logged and no time-change handler is attached.
                TimePicker = FindViewById<TimePicker>(
                    Resources.System.GetIdentifier("timePicker", "id", "android"));

                if (_currentHour != null && _currentMinute != null)
                {
                    UpdateTime((int)_currentHour, (int)_currentMinute);
                }

                TimePicker.TimeChanged += TimePicker_TimeChanged;

            }
            catch (System.Exception ex)
            {
                SolmeTix.Log.Message(ex.Message + " | " + ex.StackTrace);
            }
        }

        public override void OnDetachedFromWindow()
        {
            // The handler is removed on every detach, so a later attach does not subscribe it a
            // second time.
            if (TimePicker != null)
            {
                TimePicker.TimeChanged -= TimePicker_TimeChanged;
            }

            base.OnDetachedFromWindow();
        }

        int ToPickerMinute(int minute) => MinutesInterval == 0 ? minute : minute / MinutesInterval;

        /// <summary>
        /// Turns the step index back into minutes: index 2 with an interval of 15 gives 30.
        /// </summary>
        int FromPickerMinute(int value) => MinutesInterval == 0 ? value : value * MinutesInterval;

        /// <summary>
        /// With interval 15 and a minimum of 09:30, choosing hour 9 at index 1 gives minute 15.
        /// That is below the bound, so the picker is set to hour 9 and index 2. The cached time
        /// keeps the value that was chosen, not the clamped one.
        /// </summary>
        void TimePicker_TimeChanged(object sender, TimePicker.TimeChangedEventArgs e)
        {
            var minute = FromPickerMinute(e.Minute);
            _currentHour = e.HourOfDay;
            _currentMinute = minute;

            if (e.HourOfDay < _minDate.Hour || (e.HourOfDay == _minDate.Hour && minute < _minDate.Minute))
            {
                TimePicker.Hour = _minDate.Hour;
                TimePicker.Minute = ToPickerMinute(_minDate.Minute);
            }

            if (e.HourOfDay > _maxDate.Hour || (e.HourOfDay == _maxDate.Hour && minute > _maxDate.Minute))
            {
                TimePicker.Hour = _maxDate.Hour;
                TimePicker.Minute = ToPickerMinute(_maxDate.Minute);
            }
        }

        /// <summary>
        /// Unlike SetMaxDate, this tells the listener about the clamped time even before the picker
        /// is found. The listener receives real minutes, and the cached time is not changed.
        /// </summary>
        public void SetMinDate(DateTime minDate)
        {
            _minDate = minDate;

            if (_currentHour != null && _currentMinute != null && (_currentHour < minDate.Hour || (_currentHour == minDate.Hour && _currentMinute < minDate.Minute)))
            {
                mTimeSetListener.OnTimeSet(TimePicker, minDate.Hour, minDate.Minute);

                if (TimePicker == null)
                {
                    return;
                }

                TimePicker.Hour = minDate.Hour;
                TimePicker.Minute = ToPickerMinute(minDate.Minute);
            }
        }

        public void SetMaxDate(DateTime maxDate)
        {
            _maxDate = maxDate;

            // Before the picker is found, only the bound is stored, so neither the listener call
            // nor the clamp happens. The bound still applies to later changes.
            if (TimePicker == null)
            {
                return;
            }

            if (_currentHour != null && _currentMinute != null && (_currentHour > maxDate.Hour || (_currentHour == maxDate.Hour && _currentMinute > maxDate.Minute)))
            {
                mTimeSetListener.OnTimeSet(TimePicker, maxDate.Hour, maxDate.Minute);

                if (TimePicker == null)
                {
                    return;
                }

                TimePicker.Hour = maxDate.Hour;
                TimePicker.Minute = ToPickerMinute(maxDate.Minute);
            }
        }

        /// <summary>
        /// On API 21 and later, this reads non-public fields by reflection to install a
        /// spinner-style delegate. Any exception is logged and the picker keeps its default
        /// delegate.
        /// </summary>
        void TryFixSpinner(Context context, int hourOfDay, int minute, bool is24HourView)
        {
            if (OperatingSystem.IsAndroidVersionAtLeast(21))
            {
                try
                {
                    TimePicker picker = (TimePicker)FindField(JavaClass.FromType(typeof(TimePickerDialog)), JavaClass.FromType(typeof(TimePicker)), "mTimePicker").Get(this);

                    JavaClass delegateClass = JavaClass.ForName("android.widget.TimePicker$TimePickerDelegate");
                    Field delegateField = FindField(JavaClass.FromType(typeof(TimePicker)), delegateClass, "mDelegate");

                    Java.Lang.Object pickerDelegate = delegateField.Get(picker);


                    JavaClass spinnerDelegateClass;

                    // On Lollipop the target is the clock delegate class instead of the spinner
                    // one.
                    if (Build.VERSION.SdkInt != BuildVersionCodes.Lollipop)
                    {
                        spinnerDelegateClass = JavaClass.ForName("android.widget.TimePickerSpinnerDelegate");
                    }
                    else
                    {
                        spinnerDelegateClass = JavaClass.ForName("android.widget.TimePickerClockDelegate");
                    }

                    // The delegate is only replaced when it is of another class, so a picker
                    // already using the target class is left untouched.
                    if (pickerDelegate.Class != spinnerDelegateClass)
                    {
                        delegateField.Set(picker, null);
                        picker.RemoveAllViews();

                        // This takes the last constructor reported and calls it with the picker,
                        // the context, no attribute set, the default picker style attribute and
                        // style resource 0.
                        Java.Lang.Reflect.Constructor spinnerDelegateConstructor = spinnerDelegateClass.GetConstructors().Last();
                        spinnerDelegateConstructor.Accessible = true;

                        pickerDelegate = spinnerDelegateConstructor.NewInstance(picker, context, null, global::Android.Resource.Attribute.TimePickerStyle, 0);
                        delegateField.Set(picker, pickerDelegate);

                        // reset spinner time
                        picker.SetIs24HourView((Java.Lang.Boolean)is24HourView);
                        picker.Hour = hourOfDay;
                        // This minute is the step index computed by the constructor.
                        picker.Minute = minute;

                        // This registers the dialog itself, which the base dialog type makes a
                        // change listener, on the newly built delegate.
                        picker.SetOnTimeChangedListener(this);
                    }
                }
                catch (System.Exception ex)
                {
                    SolmeTix.Log.Message(ex.Message + " | " + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// The field is looked up by name first, falling back to the first declared field whose
        /// type equals fieldClass. Any field found is made accessible, and null is returned when
        /// neither lookup matches.
        /// </summary>
        static Field FindField(JavaClass objectClass, JavaClass fieldClass, string expectedName)
        {
            try
            {
                Field f = objectClass.GetDeclaredField(expectedName);
                f.Accessible = true;

                return f;
            }
            catch (NoSuchFieldException) { }

            Field[] fields = objectClass.GetDeclaredFields();
            for (int i = 0; i < fields.Length; i++)
            {
                Field f = fields[i];
                if (f.Type == fieldClass)
                {
                    f.Accessible = true;
                    return f;
                }
            }

            return null;
        }
    }
}
