/*
 * Copies a frame's Text onto an Android Button when bound, then again on each "Text" change
 * notification, until unbinding removes the handler.
 */
using System.ComponentModel;
namespace SolmeTix
{
	public class ButtonFrameWithButtonBinder : BindingController<Android.Widget.Button, IButtonFrame>
	{
		protected override void Bind()
		{
			// A null Text at bind time leaves the button's current text as it is.
			if (Frame.Text != null)
			{
				UpdateText();
			}
			Frame.PropertyChanged += OnFramePropertyChanged;
		}

		void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "Text")
			{
				UpdateText();    	
			}
		}

		protected override void Unbind()
		{
			Frame.PropertyChanged -= OnFramePropertyChanged;
			base.Unbind();
		}

		void UpdateText()
		{
			View.Text = Frame.Text;
		}
	}
}
