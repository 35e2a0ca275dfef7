/*
 * Keeps a RadioGroup's checked child and the frame's SelectedItemIndex in step, using each direct
 * child's position as the item index. Frame changes go through UpdateSelectedItem, which checks
 * only the child at that index. User taps go through OnCheckedChange, which writes the tapped
 * child's position back to the frame and unchecks the rest.
 */
using Android.Widget;

namespace SolmeTix
{
    public class RadioGroupFrameWithRadioGroupBinder : BindingController<Android.Widget.RadioGroup, IRadioGroupFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.SelectedItemIndex), UpdateSelectedItem);
            View.CheckedChange += OnCheckedChange;
            UpdateSelectedItem();
        }

        private void UpdateSelectedItem()
        {
            UpdateSelectedItem(Frame.SelectedItemIndex);
        }

        private void OnCheckedChange(object sender, Android.Widget.RadioGroup.CheckedChangeEventArgs e)
        {
            // CheckedId is a view id, not a position, so the child is looked up by id and then
            // matched by reference among the children; for example, the third child gives index 2.
            var checkedRadioButton = View.FindViewById<RadioButton>(e.CheckedId);
            for(int i = 0, count = View.ChildCount; i < count; i++)
            {
                var radioButton = View.GetChildAt(i) as RadioButton;
                if (checkedRadioButton == radioButton)
                {
                    Frame.SelectedItemIndex = i;
                }
                radioButton.Checked = checkedRadioButton == radioButton;
            }
        }

        private void UpdateSelectedItem(int index)
        {
            for (int i = 0, count = View.ChildCount; i < count; i++)
            {
                var radioButton = View.GetChildAt(i) as RadioButton;
                // An index of -1, or one past the last child, leaves every button unchecked.
                radioButton.Checked = index == i;
            }
        }

        protected override void Unbind()
        {
            View.CheckedChange -= OnCheckedChange;
            base.Unbind();
        }
    }
}
