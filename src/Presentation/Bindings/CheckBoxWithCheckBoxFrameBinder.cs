/*
 * Binds a CheckBox's checked state and text to the frame's Checked and Text. Frame changes reach
 * the view through property subscriptions, and user toggles are written to Frame.Checked. A null
 * Checked is shown as unchecked.
 */
using Android.Widget;

namespace SolmeTix
{
    public class CheckBoxWithCheckBoxFrameBinder : BindingController<CheckBox, ICheckBoxFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(ICheckBoxFrame.Checked), UpdateCheckedState);
            SubscribeOnPropertyChanged(Frame, nameof(ICheckBoxFrame.Text), UpdateText);

            View.CheckedChange += OnViewCheckedChanged;

            UpdateCheckedState();
            UpdateText();
        }

        protected override void Unbind()
        {
            View.CheckedChange -= OnViewCheckedChanged;
            base.Unbind();
        }

        private void OnViewCheckedChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Detached while the frame is updated, so a CheckedChange raised when that update
            // comes back to the view through UpdateCheckedState does not re-enter this handler.
            View.CheckedChange -= OnViewCheckedChanged;

            Frame.Checked = View.Checked;

            View.CheckedChange += OnViewCheckedChanged;
        }

        private void UpdateCheckedState()
        {
            View.Checked = Frame.Checked ?? false;
        }

        private void UpdateText()
        {
            View.Text = Frame.Text;
        }
    }



}
