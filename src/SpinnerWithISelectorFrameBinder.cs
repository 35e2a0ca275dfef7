/*
 * Binds a Spinner to a selector frame in both directions. Items come from an adapter the frame
 * supplies through As, or otherwise from a DefaultSpinnerAdapter built over the frame. A change to
 * Items rebuilds the adapter and reapplies the selected index. User selections write the position
 * back to the frame and refresh the shown text, while index changes on the frame move the spinner.
 */
using System.ComponentModel;
using Android.App;
using Android.Views;
using Android.Widget;

namespace SolmeTix
{
    public class SpinnerWithISelectorFrameBinder : BindingController<Spinner, ISelectorFrame>
    {
        private ISpinnerAdapter _adapter;

        protected override void Bind()
        {
            Frame.PropertyChanged += OnFramePropertyChanged;
            SubscribeOnPropertyChanged(Frame, nameof(Frame.SelectedItemIndex), UpdateSelectedItem);
            UpdateSelectedItem();
            // Runs after the first SetSelection so the index is applied again once the new adapter
            // is in place.
            UpdateItems();
            View.ItemSelected += OnViewItemSelected;
        }

        protected override void Unbind()
        {
            base.Unbind();
            View.ItemSelected -= OnViewItemSelected;
            Frame.PropertyChanged -= OnFramePropertyChanged;
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Frame.Items))
            {
                UpdateItems();
            }
        }

        private void UpdateItems()
        {
            _adapter = Frame.As<ISpinnerAdapter>();
            if (_adapter == null)
            {
                _adapter = new DefaultSpinnerAdapter(Frame, (Activity)View.Context);
            }
            View.Adapter = _adapter;
            View.SetSelection(Frame.SelectedItemIndex);
        }

        private void OnViewItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Returns early when the position already matches, so a selection that came from the
            // frame is not written back to it.
            if (View.SelectedItemPosition == Frame.SelectedItemIndex)
            {
                return;
            }
            Frame.SelectedItemIndex = View.SelectedItemPosition;
            var textView = e.Parent.FindViewByType<TextView>();
            if (textView != null)
            {
                textView.Text = Frame.DisplayText;
            }
        }

        private void UpdateSelectedItem()
        {
            View.SetSelection(Frame.SelectedItemIndex);
        }
    }

}
