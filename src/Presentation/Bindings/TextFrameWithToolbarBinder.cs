/*
 * Shows the frame's Text as the toolbar title, once at bind and again whenever Text changes.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;

namespace SolmeTix.Presentation.Bindings
{
    public class TextFrameWithToolbarBinder  : BindingController<Toolbar, ITextFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(ITextFrame.Text), OnTitleChanged);
            OnTitleChanged();
        }

        private void OnTitleChanged()
        {
            View.Title = Frame.Text;
        }
    }
}
