/*
 * Shows a text frame's DisplayText in a TextView and rewrites it whenever the frame reports that
 * DisplayText changed.
 */
using System.ComponentModel;
using Android.Widget;

namespace SolmeTix
{
    public class TextFrameWithTextViewBinder : BindingController<TextView, ITextFrame>
    {
        /// <summary>
        /// Declines only the editable pairing: a text-editor or date-time frame together with an
        /// EditText view is not bound here.
        /// </summary>
        protected override bool CanBind => !(Frame is ITextEditorFrame || Frame is IDateTimeFrame) || !(View is EditText);

        protected override void Bind()
        {
            UpdateText();
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Frame.DisplayText))
            {
                UpdateText();
            }
        }

        private void UpdateText()
        {
            View.Text = Frame.DisplayText;
        }
    }
}
