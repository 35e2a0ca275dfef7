/*
 * Writes the Switch's state into Frame.Checked on each toggle. A non-null Checked is copied into
 * the switch once at bind, and later frame changes are not observed.
 */
using Android.Widget;

namespace SolmeTix
{
    public class CheckBoxFrameWithSwitchBinder : BindingController<Switch, ICheckBoxFrame>
    {
        protected override void Bind()
        {
            View.CheckedChange += OnCheckedChanged;

            // The handler is already attached, so if this assignment changes the switch, Android
            // raises CheckedChange and the same value is written back to Frame.Checked.
            if (Frame.Checked != null)
            {
                View.Checked = Frame.Checked.Value;
            }
        }

        void OnCheckedChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            Frame.Checked = e.IsChecked;
        }

        protected override void Unbind()
        {
            View.CheckedChange -= OnCheckedChanged;
            base.Unbind();
        }
    }



}
