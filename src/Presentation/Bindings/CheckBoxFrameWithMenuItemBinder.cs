/*
 * Keeps a menu item's check-box action view and a check-box frame's Checked value in step in both
 * directions.
 */
using Android.Widget;

using IMenuItem = Android.Views.IMenuItem;

namespace SolmeTix.Presentation.Bindings
{
public class CheckBoxFrameWithMenuItemBinder : BindingController<IMenuItem, ICheckBoxFrame>
{
    private CheckBox _checkBox;

    protected override bool CanBind
    {
        get
        {
            // Binding is refused unless the action view is a CheckBox, since Bind casts it without
            // checking.
            return View.ActionView is CheckBox;
        }
    }

    protected override void Bind()
    {
        _checkBox = (CheckBox)View.ActionView;
        SubscribeOnPropertyChanged(Frame, nameof(Frame.Checked), OnCheckChanged);
        // Pushes the frame's current state into the check box, then listens for user changes.
        OnCheckChanged();
    }

    protected override void Unbind()
    {
        _checkBox.CheckedChange -= OnViewCheckChanged;
        base.Unbind();
    }

    private void OnCheckChanged()
    {
        // The handler is detached while the box is set so this programmatic change is not written
        // back to the frame; a null Checked shows as unchecked.
        _checkBox.CheckedChange -= OnViewCheckChanged;
        _checkBox.Checked = Frame.Checked ?? false;
        _checkBox.CheckedChange += OnViewCheckChanged;
    }

    private void OnViewCheckChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        Frame.Checked = e.IsChecked;
    }
}
}
