/*
 * Copies a fixed string into a TextView once; nothing is subscribed, so NeedUnbind is false.
 */
using Android.Widget;

namespace SolmeTix
{
    public class StringWithTextViewBinder : BindingController<TextView, string>
    {
        protected override bool NeedUnbind => false;

        protected override void Bind()
        {
            View.Text = Frame;
        }
    }

}
