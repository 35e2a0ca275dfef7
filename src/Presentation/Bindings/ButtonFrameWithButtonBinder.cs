/*
 * Copies the frame's Text into a Button, one way from frame to view. The text is copied at bind
 * when it is not null, and again on each PropertyChanged that names Text.
 */
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using IMenu = Android.Views.IMenu;

namespace SolmeTix.Presentation.Bindings
{
    public class ButtonFrameWithButtonBinder : BindingController<Button, IButtonFrame>
    {
        protected override void Bind()
        {
            // A null Text at bind leaves the button's existing text in place, but a later change
            // to null is still written.
            if (Frame.Text != null)
            {
                UpdateText();
            }
            
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IButtonFrame.Text):
                    UpdateText();
                    break;
            }
        }

        protected override void Unbind()
        {
            // Detaching stops a frame that outlives this binding from writing into the button.
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }
        
        private void UpdateText()
        {
            View.Text = Frame.Text;
        }

        
    }
}
