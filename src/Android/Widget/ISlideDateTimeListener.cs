/*
 * Callback contract for a chosen date and time, or a cancellation.
 */
using System;
using Android.Views;

namespace Android.Widget
{
    public interface ISlideDateTimeListener
    {
        void OnDateTimeSet(DateTime date);
        void OnDateTimeCancel();
    }
}
