/*
 * Two-way binding between an IProgressBarFrame and a SeekBar. Changes to the frame's Value and
 * MaxValue are pushed to the bar, and user drags are written back to the frame's Value. Unbind
 * removes both the frame subscription and the Java listener.
 */
using System.ComponentModel;
using Android.Views;
using Android.Widget;

namespace SolmeTix.Presentation.Bindings
{
    public class ProgressBarFrameWithSeekBarBinder : BindingController<SeekBar, IProgressBarFrame>
    {
        /// <summary>
        /// A Java-side listener that holds the frame it writes to. It derives from Java.Lang.Object
        /// so Android can call it.
        /// </summary>
        private sealed class SeekBarChangedListener : Java.Lang.Object, SeekBar.IOnSeekBarChangeListener
        {
            private IProgressBarFrame _frame;
            public SeekBarChangedListener(IProgressBarFrame frame)
            {
                _frame = frame;
            }
            public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
            {
                // Changes made in code, such as setting Progress from OnFramePropertyChanged,
                // report fromUser as false and are skipped, so a frame update is not written back
                // into the frame.
                if(!fromUser) return;
                _frame.Value = progress;
            }

            public void OnStartTrackingTouch(SeekBar seekBar)
            {

            }

            public void OnStopTrackingTouch(SeekBar seekBar)
            {

            }
        }

        protected override void Bind()
        {
            View.Max = Frame.MaxValue;
            View.Progress = Frame.Value;
            View.SetOnSeekBarChangeListener(new SeekBarChangedListener(Frame));
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.SetOnSeekBarChangeListener(null);
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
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
