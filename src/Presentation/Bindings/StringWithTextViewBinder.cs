/*
 * Shows a plain string in a TextView once. NeedUnbind is false because nothing is subscribed.
 */
using Android.Widget;

namespace SolmeTix.Presentation.Bindings
{
    public class StringWithTextViewBinder : BindingController<TextView, string>
    {
        protected override bool NeedUnbind
        {
            get { return false; }
        }

        protected override void Bind()
        {
            View.Text = Frame;
        }
    }
}
