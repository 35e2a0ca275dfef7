/*
 * Binds an EditText's text to the frame's Text in both directions: typing writes into the frame,
 * and a frame change is written into the view.
 */
using System.Linq;
using Android.Text;
using Android.Widget;

namespace SolmeTix.Presentation.Bindings
{
    public class ButtonFrameWithEditTextBinder : BindingController<EditText, IButtonFrame>
    {
        /// <summary>
        /// True only while OnTextChanged assigns View.Text. The TextChanged event raised by that
        /// assignment is then not copied back into Frame.Text.
        /// </summary>
        private volatile bool _blockFrameUpdate = false;

        protected override void Bind()
        {
            View.TextChanged += OnViewTextChanged;
            SubscribeOnPropertyChanged(Frame, nameof(IButtonFrame.Text), OnTextChanged);
            // Pushes the frame's current text into the view once at bind.
            OnTextChanged();
        }

        private void OnViewTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_blockFrameUpdate)
                return;

            // Turns the view's character sequence into a string before storing it.
            Frame.Text = new string(e.Text.ToArray());
        }

        private void OnTextChanged()
        {
            // Text the user just typed is already shown; writing it again would move the cursor.
            if (View.Text == Frame.Text)
                return;

            _blockFrameUpdate = true;
            View.Text = Frame.Text;
            _blockFrameUpdate = false;
        }

        protected override void Unbind()
        {
            View.TextChanged -= OnViewTextChanged;
            base.Unbind();
        }
    }



}
