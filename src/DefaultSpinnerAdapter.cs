/*
 * Adapts a selector frame to an Android spinner. The closed spinner shows the frame's own
 * DisplayText whatever the position, and each drop-down row shows the DisplayText of the option at
 * that position. Options are read from the frame's Items on every call, so nothing is cached
 * between calls.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;

namespace SolmeTix
{
    public class DefaultSpinnerAdapter : BaseAdapter<ISelectorOption>
    {
        private ISelectorFrame _frame = null;
        private Android.App.Activity _context = null;
        public DefaultSpinnerAdapter(ISelectorFrame frame, Android.App.Activity context)
        {
            _frame = frame;
            _context = context;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Items is enumerated again on each read, so the count follows the frame's current items.
        /// </summary>
        public override int Count => _frame.Items.Count();

        public override ISelectorOption this[int position]
        {
            get 
            {
                // A position at or past the end yields null rather than an option, and
                // GetDropDownView then sets the row text to null through its null-conditional
                // read.
                if (_frame.Items.Count() <= position) return null;
                return _frame.Items.ToArray()[position];
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // A convertView that the spinner hands back is reused, so a layout is inflated only
            // when there is no view to recycle.
            if (view == null) view = _context.LayoutInflater.Inflate(Resource.Layout.layout_encoredefaultspinnerview, null);
            view.FindViewByType<Android.Widget.TextView>().Text = _frame.DisplayText;
            return view;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) view = _context.LayoutInflater.Inflate(Resource.Layout.layout_encoredefaultspinneritemview, null);
            view.FindViewByType<Android.Widget.TextView>().Text = this[position]?.DisplayText;
            return view;
        }
    }
}
