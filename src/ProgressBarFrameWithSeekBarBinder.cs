/*
 * Binds a SeekBar to a progress bar frame in both directions: Value and MaxValue changes on the
 * frame are pushed onto the bar, and a nested listener writes the user's drags back into the
 * frame's Value. Bind sets Max before Progress so the value is not clamped by an old maximum, then
 * installs the listener and the property handler; Unbind removes both.
 */
using System;
using System.ComponentModel;
using Android.Runtime;
using Android.Widget;
using Java.Interop;

#pragma warning disable CS1591

namespace SolmeTix
{
    /// <summary>
    /// Binding for ProgressBarFrame and seek bar.
    /// </summary>
    public class ProgressBarFrameWithSeekBarBinder : BindingController<SeekBar, IProgressBarFrame>
    {
        /// <summary>
        /// Binds to view.
        /// </summary>
        protected override void Bind()
        {
            View.Max = Frame.MaxValue;
            View.Progress = Frame.Value;
            View.SetOnSeekBarChangeListener(new SeekBarChangedListener(Frame));

            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        /// <summary>
        /// Performs cleanup of view source.
        /// </summary>
        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            // Clearing the listener stops the seek bar from writing into the frame after
            // unbinding.
            View.SetOnSeekBarChangeListener(null);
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

        /// <summary>
        /// Holds the frame itself rather than the binder.
        /// </summary>
        private class SeekBarChangedListener : Java.Lang.Object, SeekBar.IOnSeekBarChangeListener
        {
            private readonly IProgressBarFrame _frame;

            public SeekBarChangedListener(IProgressBarFrame frame)
            {
                _frame = frame;
            }

            public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
            {
                // Progress set by the binder arrives with fromUser false and is ignored, so frame
                // updates are not written back into the frame.
                if (!fromUser)
                    return;

                _frame.Value = progress;
            }

            public void OnStartTrackingTouch(SeekBar seekBar)
            {

            }

            public void OnStopTrackingTouch(SeekBar seekBar)
            {

            }
        }
    }
}
