/*
 * Binds nothing, and on unbind forwards the call to the IUnbindable view before the base unbind.
 */
using Android.Views;
using Android.Widget;
using System.Abstractions;

namespace SolmeTix.Presentation.Bindings
{
    public class UnbindableViewBinder
        : BindingController<IUnbindable, object>
    {
        protected override void Bind()
        {
        }

        protected override void Unbind()
        {
            View.Unbind();
            base.Unbind();
        }
    }
}
