/*
 * Runs the frame's command on each click of the view, and detaches the click handler on unbind.
 */
using Android.Views;
using Android.Widget;
using IMenu = Android.Views.IMenu;

namespace SolmeTix
{
    public class CommandFrameWithViewBinder : BindingController<View, ICommandFrame>
    {
        protected override bool CanBind
        {
            // Views that implement IBindableCell, such as list cells, are not given a click
            // handler by this binder.
            get { return !(View is IBindableCell); }
        }

        protected override void Bind()
        {
            View.Click += OnViewClick;
        }

        protected override void Unbind()
        {
            View.Click -= OnViewClick;
            base.Unbind();
        }

        private void OnViewClick(object sender, System.EventArgs args)
        {
            Frame.Execute();
        }
    }
}
