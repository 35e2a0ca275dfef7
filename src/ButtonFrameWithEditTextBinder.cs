/*
 * Keeps an Android EditText and a ButtonFrame's text in two-way sync. Bind hooks the view's
 * TextChanged to write Frame.Text, subscribes to Frame.DisplayText to push it into the view, and
 * then pushes once so the view starts with the frame's value. Unbind removes the view handler.
 */
using Android.Text;
using System.Linq;

namespace SolmeTix
{
    public class ButtonFrameWithEditTextBinder : BindingController<Android.Widget.EditText, ButtonFrame>
    {
        private volatile bool _blockFrameUpdate;

        protected override void Bind()
        {
            View.TextChanged += this.OnViewTextChanged;

            SubscribeOnPropertyChanged(Frame, nameof(Frame.DisplayText), this.OnTextChanged);

            OnTextChanged();
        }

        private void OnViewTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_blockFrameUpdate) return;

            Frame.Text = new string(e.Text.ToArray());
        }

        private void OnTextChanged()
        {
            //Due to a race condition where the view may be null, lets just protect against the race condition
            if (View == null) return;

            var text = Frame.DisplayText ?? string.Empty;

            // Null counts as empty on both sides, and the write is skipped when the texts already
            // match. Detaching the handler during the assignment keeps the write from echoing back
            // into Frame.Text.
            if ((View.Text ?? string.Empty) != text)
            {
                View.TextChanged -= this.OnViewTextChanged;

                View.Text = text;

                View.TextChanged += this.OnViewTextChanged;
            }
        }

        protected override void Unbind()
        {
            View.TextChanged -= this.OnViewTextChanged;

            base.Unbind();
        }
    }
}
