/*
 * Android helpers written as extension methods: converting a DateTime to a Java Date, attaching an
 * image presenter to an image frame, and restyling a TimePicker's number-picker dividers through
 * Java reflection.
 */
using System;

namespace System
{
    public static class AndroidExtentionMethods
    {
        public static Java.Util.Date ToJavaDate(this DateTime initialDate)
        {
            // Java Date counts milliseconds since the Unix epoch, and the long cast drops
            // fractions. For example, one and a half seconds after the epoch gives 1500.
            return new Java.Util.Date(((long)(initialDate - DateTime.UnixEpoch).TotalMilliseconds));
        }

        public static void WithPresenter(this SolmeTix.IByteArrayImageFrame frame, SolmeTix.Presenters.IImagePresenter presenter)
        {
            frame.ExtendBy(presenter);
        }

        /// <summary>
        /// Replaces the default NumberPicker selection divider drawable of the hour, minute
        /// and AM/PM pickers with the app's <c>selection_divider</c> drawable.
        /// </summary>
        public static void FixSelectionDividers(this Android.Widget.TimePicker picker)
        {
            Java.Lang.Reflect.Field dividerField = null;
            Java.Lang.Reflect.Field hourField = null;
            Java.Lang.Reflect.Field minuteField = null;
            Java.Lang.Reflect.Field amPmField = null;

            Android.Widget.NumberPicker hour = null;
            Android.Widget.NumberPicker minute = null;
            Android.Widget.NumberPicker amPm = null;

            try
            {
                // The hour, minute and AM/PM child ids are looked up by name in the platform's
                // internal id class, because they are not public constants. GetInt(null) reads
                // these static fields.
                var idClass = Java.Lang.Class.ForName("com.android.internal.R$id");
                hourField = idClass.GetField("hour");
                minuteField = idClass.GetField("minute");
                amPmField = idClass.GetField("amPm");
                hour = picker.FindViewById<Android.Widget.NumberPicker>(hourField.GetInt(null));
                minute = picker.FindViewById<Android.Widget.NumberPicker>(minuteField.GetInt(null));
                amPm = picker.FindViewById<Android.Widget.NumberPicker>(amPmField.GetInt(null));

                // mSelectionDivider is a private NumberPicker field, so it is made accessible
                // first. Each picker found then gets its own selection_divider drawable, and
                // pickers missing from the layout are skipped.
                dividerField = Java.Lang.Class.ForName("android.widget.NumberPicker").GetDeclaredField("mSelectionDivider");
                dividerField.Accessible = true;

                if (hour != null)
                {
                    dividerField.Set(hour, AndroidX.Core.Content.ContextCompat.GetDrawable(picker.Context, _Microsoft.Android.Resource.Designer.Resource.Drawable.selection_divider));
                }

                if (minute != null)
                {
                    dividerField.Set(minute, AndroidX.Core.Content.ContextCompat.GetDrawable(picker.Context, _Microsoft.Android.Resource.Designer.Resource.Drawable.selection_divider));
                }

                if (amPm != null)
                {
                    dividerField.Set(amPm, AndroidX.Core.Content.ContextCompat.GetDrawable(picker.Context, _Microsoft.Android.Resource.Designer.Resource.Drawable.selection_divider));
                }
            }
            catch (Exception error)
            {
                SolmeTix.Log.Message(error.Message + " | " + error.StackTrace);
            }
        }
    }
}
