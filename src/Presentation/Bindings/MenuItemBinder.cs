/*
 * Shows, hides, enables and disables a menu item from its frame's State, once at bind time and
 * then on the UI thread after each State change.
 */
using IMenuItem = Android.Views.IMenuItem;

namespace SolmeTix.Presentation.Bindings
{
    public class MenuItemBinder : BindingController<IMenuItem, SolmeTix.IFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.State), OnStateChanged);
            UpdateViewState();
        }

        private void OnStateChanged() => RunOnUIThread(UpdateViewState);

        private void UpdateViewState()
        {
            View.SetVisible(Frame.IsVisible());
            View.SetEnabled(Frame.IsEnabled());
        }

    }
}
