/*
 * Does nothing on bind; on unbind, calls the view's own Unbind before base cleanup.
 */
namespace SolmeTix
{
    public class UnbindableViewBinder : BindingController<IUnbindable, object>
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
