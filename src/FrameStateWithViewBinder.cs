/*
 * Mirrors a frame's enabled, selected and visible state onto an Android view: applied on bind,
 * reapplied on State or Selected changes, with the handler detached before base unbinding.
 */
namespace SolmeTix
{
	public class FrameStateWithViewBinder : BindingController<Android.Views.View, IFrame>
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

		private void OnFramePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "State")
			{
				UpdateState();
			}

			if (args.PropertyName == "Selected")
			{
				UpdateState();
			}
		}

		private void UpdateState()
		{			 
			var view = View;
			if (view == null)
				return;
						
			var visible = Frame.IsVisible();
			// Enabled is updated only while the frame is visible, so a hidden view keeps its last
			// value.
			if (visible)
			{				
				view.Enabled = Frame.IsEnabled();
			}				

			view.Selected = Frame.Selected;

			var manualVisibility = Frame.As<IManualControlledVisibility>();
			// Without IManualControlledVisibility, hidden frames become Gone and take no layout
			// space.
			if (manualVisibility == null)
				view.Visibility = visible ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
			else
				manualVisibility.ApplyVisualState(view, Frame.IsVisible());
		}
	}
}
