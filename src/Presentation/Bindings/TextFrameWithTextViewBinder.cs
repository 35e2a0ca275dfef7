/*
 * Keeps a TextView's text in step with an ITextFrame, and prefers an editor frame's DisplayText
 * when it is set.
 */
using System.ComponentModel;
using Android.Widget;

namespace SolmeTix.Presentation.Bindings
{
    class TextFrameWithTextViewBinder : BindingController<TextView, ITextFrame>
    {
        /// <summary>
        /// Refuses to bind an ITextEditorFrame to an EditText. Every other pairing binds.
        /// </summary>
        protected override bool CanBind
        {
            get
            {
                if (Frame is ITextEditorFrame && View is EditText)
                    return false;
                return true;
            }
        }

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
            if (args.PropertyName == nameof(ITextFrame.Text))
                UpdateText();
        }

        private void UpdateText()
        {
            // Text is written only when it differs. Only Text change notifications trigger an
            // update, so a change to DisplayText alone does not.
            if (Frame is ITextEditorFrame editor && editor.DisplayText != null)
            {
                if (View.Text != editor.DisplayText)
                    View.Text = editor.DisplayText;
                return;
            }

            if (View.Text != Frame.Text)
                View.Text = Frame.Text;
        }
    }
}
