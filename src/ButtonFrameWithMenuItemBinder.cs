/*
 * Copies the button frame's Text into the menu item title, once at bind time and again on each
 * change of Text.
 */
using Android.Views;

namespace SolmeTix
{
	public class ButtonFrameWithMenuItemBinder : BindingController<IMenuItem, IButtonFrame>
	{
		protected override void Bind ()
		{
			SubscribeOnPropertyChanged (Frame, nameof (Frame.Text), OnTextChanged);
			OnTextChanged ();
		}

		void OnTextChanged ()
		{
			View.SetTitle (Frame.Text);
		}
	}
}
