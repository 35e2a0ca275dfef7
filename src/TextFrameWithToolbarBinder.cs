/*
 * Sets a Toolbar's title from the frame's DisplayText when bound and again on each reported
 * DisplayText change.
 */
using AndroidX.AppCompat.Widget;

namespace SolmeTix
{
    public class TextFrameWithToolbarBinder : BindingController<Toolbar, ITextFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.DisplayText), OnTitleChanged);
            OnTitleChanged();
        }

        private void OnTitleChanged()
        {
            View.Title = Frame.DisplayText;
        }
    }

}
