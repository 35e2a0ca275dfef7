using Android.Views;

namespace SolmeTix
{
    public class TextFrameWithMenuItemBinder : BindingController<IMenuItem, ITextFrame>
    {
        protected override void Bind()
        {
            // Listens for DisplayText but sets the title from Text, so the title follows Text
            // whenever DisplayText is reported as changed.
            SubscribeOnPropertyChanged(Frame, nameof(Frame.DisplayText), OnTextChanged);
            OnTextChanged();
        }

        private void OnTextChanged()
        {
            View.SetTitle(Frame.Text);
        }
    }
}
