/*
 * Copies the button frame's Text into a TextView when bound, and again whenever the frame raises a
 * property change for Text.
 */
using System.ComponentModel;
using Android.Widget;

namespace SolmeTix
{
	public class ButtonFrameWithTextViewBinder : BindingController<TextView, IButtonFrame>
	{
		protected override void Bind ()
		{
			// The text is set before subscribing, so the view shows the current value without
			// waiting for a change event.
			UpdateText ();
			Frame.PropertyChanged += OnFramePropertyChanged;
		}

		void OnFramePropertyChanged (object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof (Frame.Text)) {
				UpdateText ();
			}
		}

		protected override void Unbind ()
		{
			// Removing the handler stops the frame from updating this view after unbinding.
			Frame.PropertyChanged -= OnFramePropertyChanged;
			base.Unbind ();
		}

		void UpdateText ()
		{
			View.Text = Frame.Text;
		}
	}
}
