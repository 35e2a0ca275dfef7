/*
 * Keeps an Android ProgressBar in step with a progress bar frame in one direction: Bind copies
 * MaxValue and Value onto the view, later Value or MaxValue changes on the frame are copied again,
 * and the view never writes back.
 */
using System.ComponentModel;
using Android.Widget;

#pragma warning disable CS1591

namespace SolmeTix
{
    /// <summary>
    /// Default wrapper for ProgressBarFrame and ProgressBar.
    /// </summary>
    public class ProgressBarFrameWithProgressBarBinder : BindingController<ProgressBar, IProgressBarFrame>
    {
        /// <summary>
        /// Binds to view.
        /// </summary>
        protected override void Bind()
        {
            // Max is set before Progress because ProgressBar clamps progress to its current
            // maximum, so a value above the old maximum would otherwise be cut.
            View.Max = Frame.MaxValue;
            View.Progress = Frame.Value;

            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        /// <summary>
        /// Performs cleanup of view source.
        /// </summary>
        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;

            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(IProgressBarFrame.Value))
            {
                View.Progress = Frame.Value;
                return;
            }

            if (args.PropertyName == nameof(IProgressBarFrame.MaxValue))
            {
                if (View.Max != Frame.MaxValue)
                {
                    View.Max = Frame.MaxValue;
                }
                return;
            }
        }
    }
}
