// Stand-in for the Android platform (Mono.Android): dialogs. Show() puts the dialog's window on
// screen (OnAttachedToWindow), Dismiss()/Cancel() take it off (OnDetachedFromWindow). An alert
// dialog lays out a title (Android.Resource.Id.Title), a message (Id.Message), its custom view and
// its buttons (Id.Button1 positive, Button2 negative, Button3 neutral); a button's click reports to
// its listener and then dismisses the dialog, as Android's alert controller does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        static readonly List<Dialog> s_showing = new();

        readonly FrameLayout _window;

        public Dialog(Context context)
        {
            Context = context;
            _window = new FrameLayout(context);
        }

        /// <summary>The dialogs now on screen, oldest first: the dialog windows a UI test finds.
        /// Not an Android API.</summary>
        public static IReadOnlyList<Dialog> Showing
        {
            get
            {
                lock (s_showing)
                    return s_showing.ToArray();
            }
        }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        public event EventHandler CancelEvent;

        public void SetContentView(View view)
        {
            _window.RemoveAllViews();
            _window.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => _window.FindViewById<T>(id);

        public virtual void Show()
        {
            if (IsShowing)
                return;
            OnCreate();
            IsShowing = true;
            lock (s_showing)
                s_showing.Add(this);
            OnAttachedToWindow();
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            lock (s_showing)
                s_showing.Remove(this);
            OnDetachedFromWindow();
        }

        public virtual void Cancel()
        {
            // In this stub CancelEvent is raised synchronously, before the dismiss; Android posts
            // the cancel message to the dialog's handler, so its listener runs after the dismiss.
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        internal virtual void OnCreate()
        {
        }
    }

    public class AlertDialog : Dialog
    {
        readonly AlertLayout _layout;

        protected AlertDialog(Context context) : base(context)
        {
            _layout = new AlertLayout(this);
        }

        public void SetView(View view) => _layout.View = view;

        public void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener)
            => _layout.SetButton(whichButton, text, which => listener?.OnClick(this, which));

        /// <summary>
        /// In this stub the button is returned as soon as SetButton has made it; Android's
        /// AlertDialog gives null for a button until the dialog has been created, as on its first
        /// Show.
        /// </summary>
        public Button GetButton(int whichButton) => _layout.GetButton(whichButton);

        internal override void OnCreate() => SetContentView(_layout.Build());
    }

    /// <summary>The content of an alert dialog window.</summary>
    internal sealed class AlertLayout
    {
        readonly Dialog _dialog;
        readonly SortedDictionary<int, Button> _buttons = new(Comparer<int>.Create((a, b) => b.CompareTo(a)));
        LinearLayout _root;

        public AlertLayout(Dialog dialog)
        {
            _dialog = dialog;
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public View View { get; set; }

        public void SetButton(int which, string text, Action<int> onClick)
        {
            var id = which switch
            {
                (int)DialogButtonType.Positive => Android.Resource.Id.Button1,
                (int)DialogButtonType.Negative => Android.Resource.Id.Button2,
                (int)DialogButtonType.Neutral => Android.Resource.Id.Button3,
                _ => throw new Java.Lang.IllegalArgumentException("Button does not exist"),
            };
            var button = new Button(_dialog.Context) { Id = id, Text = text };
            button.SetOnClickListener(new ActionClickListener(() =>
            {
                // In this stub the listener and the dismiss run at once, in that order; Android's
                // alert controller sends both as messages to the dialog's handler.
                onClick(which);
                _dialog.Dismiss();
            }));
            _buttons[which] = button;
        }

        public Button GetButton(int which) => _buttons.TryGetValue(which, out var button) ? button : null;

        public View Build()
        {
            if (_root != null)
                return _root;
            _root = new LinearLayout(_dialog.Context) { Orientation = Orientation.Vertical };
            if (Title != null)
                _root.AddView(new TextView(_dialog.Context) { Id = Android.Resource.Id.Title, Text = Title });
            if (Message != null)
                _root.AddView(new TextView(_dialog.Context) { Id = Android.Resource.Id.Message, Text = Message });
            if (View != null)
                _root.AddView(View);
            foreach (var button in _buttons.Values)
                _root.AddView(button);
            return _root;
        }
    }

    internal sealed class ActionClickListener : Java.Lang.Object, View.IOnClickListener
    {
        readonly Action _action;

        public ActionClickListener(Action action)
        {
            _action = action;
        }

        public void OnClick(View v) => _action();
    }

    /// <summary>A dialog with a time picker (platform id "timePicker") and OK/Cancel buttons.</summary>
    public class TimePickerDialog : AlertDialog, IDialogInterfaceOnClickListener, TimePicker.IOnTimeChangedListener
    {
        readonly TimePicker _timePicker;
        readonly IOnTimeSetListener _listener;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            _listener = listener;
            _timePicker = new TimePicker(context) { Id = Resources.System.GetIdentifier("timePicker", "id", "android") };
            _timePicker.SetIs24HourView(new Java.Lang.Boolean(is24HourView));
            _timePicker.Hour = hourOfDay;
            _timePicker.Minute = minute;
            _timePicker.SetOnTimeChangedListener(this);
            SetView(_timePicker);
            SetButton((int)DialogButtonType.Positive, "OK", this);
            SetButton((int)DialogButtonType.Negative, "Cancel", this);
        }

        public virtual void OnClick(IDialogInterface dialog, int which)
        {
            switch (which)
            {
                case (int)DialogButtonType.Positive:
                    _listener?.OnTimeSet(_timePicker, _timePicker.Hour, _timePicker.Minute);
                    break;
                case (int)DialogButtonType.Negative:
                    Cancel();
                    break;
            }
        }

        public virtual void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
        {
        }

        public virtual void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            _timePicker.Hour = hourOfDay;
            _timePicker.Minute = minuteOfHour;
        }

        public interface IOnTimeSetListener : Android.Runtime.IJavaObject
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }

    /// <summary>A dialog with a date picker (platform id "datePicker") and OK/Cancel buttons; OK
    /// reports the picker's date, Cancel cancels the dialog.</summary>
    public class DatePickerDialog : AlertDialog, IDialogInterfaceOnClickListener
    {
        readonly EventHandler<DateSetEventArgs> _callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            _callBack = callBack;
            DatePicker = new DatePicker(context) { Id = Resources.System.GetIdentifier("datePicker", "id", "android") };
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetView(DatePicker);
            SetButton((int)DialogButtonType.Positive, "OK", this);
            SetButton((int)DialogButtonType.Negative, "Cancel", this);
        }

        public DatePicker DatePicker { get; }

        public virtual void OnClick(IDialogInterface dialog, int which)
        {
            switch (which)
            {
                case (int)DialogButtonType.Positive:
                    _callBack?.Invoke(this, new DateSetEventArgs(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
                    break;
                case (int)DialogButtonType.Negative:
                    Cancel();
                    break;
            }
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                View = view;
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public DatePicker View { get; }
            public int Year { get; }
            /// <summary>0-based, as Java's calendar months.</summary>
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new(Year, MonthOfYear + 1, DayOfMonth);
        }
    }
}
