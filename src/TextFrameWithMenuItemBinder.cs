using Android.Views;

namespace SolmeTix
{
    public class TextFrameWithMenuItemBinder : BindingController<IMenuItem, ITextFrame>
    {
        protected override void Bind()
        {
            // The title shows DisplayText, which a frame reports as changed when its Text changes.
            SubscribeOnPropertyChanged(Frame, nameof(Frame.DisplayText), OnTextChanged);
            OnTextChanged();
        }

        private void OnTextChanged()
        {
            View.SetTitle(Frame.DisplayText);
        }
    }
}
