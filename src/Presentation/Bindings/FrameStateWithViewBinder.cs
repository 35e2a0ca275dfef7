/*
 * Mirrors the frame's State and Selected onto a view's enabled, selected and visibility flags.
 * This happens at bind and on each PropertyChanged that names either property. Visibility is set
 * directly unless the frame carries an IManualControlledVisibility extension, which then decides
 * how it is shown.
 */
using System.ComponentModel;
using Android.Views;

namespace SolmeTix.Presentation.Bindings
{
    public class FrameStateWithViewBinder : BindingController<View, IFrame>
    {
        protected override void Bind()
        {
            UpdateState();
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IFrame.State):
                    UpdateState();
                    break;
                case nameof(IFrame.Selected):
                    UpdateState();
                    break;
            }
        }

        private void UpdateState()
        {
            var view = View;

            // With no view, nothing is updated.
            if (view == null)
                return;

            var isVisible = Frame.IsVisible();

            // Enabled is written only while the frame is visible, so a hidden view keeps its last
            // enabled flag until it is shown again.
            if (isVisible)
                view.Enabled = Frame.IsEnabled();

            view.Selected = Frame.Selected;

            var controlledVisibilityExtention = Frame.As<Frames.Extentions.IManualControlledVisibility>();

            if (controlledVisibilityExtention == null)
            {
                // Without the extension, a hidden view becomes Gone and takes no layout space,
                // rather than Invisible.
                view.Visibility = Frame.IsVisible() ? ViewStates.Visible : ViewStates.Gone;
                return;
            }

            // The extension receives the view and the visibility and applies them in its own way,
            // for example through an animation or Invisible.
            controlledVisibilityExtention.ApplyVisualState(view, Frame.IsVisible());
        }
    }
}
