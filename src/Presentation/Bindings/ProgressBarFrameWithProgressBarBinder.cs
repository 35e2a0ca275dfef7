/*
 * Copies an IProgressBarFrame's Value and MaxValue onto a ProgressBar, one way only. Bind copies
 * both values and subscribes to PropertyChanged, and Unbind unsubscribes before running the base
 * unbind.
 */
using System.ComponentModel;
using Android.Widget;

namespace SolmeTix.Presentation.Bindings
{
    public class ProgressBarFrameWithProgressBarBinder : BindingController<ProgressBar, IProgressBarFrame>
    {
        protected override void Bind()
        {
            View.Max = Frame.MaxValue;
            View.Progress = Frame.Value;
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;

            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Other property names are ignored. Max is written only when it differs.
            if (args.PropertyName == nameof(Frame.Value))
                View.Progress = Frame.Value;
            else if (args.PropertyName == nameof(Frame.MaxValue))
            {
                if (View.Max != Frame.MaxValue)
                    View.Max = Frame.MaxValue;
            }
        }
    }
}
