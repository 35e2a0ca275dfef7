/*
 * Registers a TimePicker subclass under a Java class name and calls FixSelectionDividers once,
 * when it is built from a context and layout attributes.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget;

[Register("android.widget.CustomTimePicker")]
public class CustomTimePicker : TimePicker
{
    private const string TAG = "CustomTimePicker";

    public CustomTimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.FixSelectionDividers();
    }
}
