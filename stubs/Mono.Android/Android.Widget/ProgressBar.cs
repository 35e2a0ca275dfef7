// Stand-in for the Android platform (Mono.Android): progress and seek bars. A seek bar tells its
// listener of every progress change: fromUser is false for Progress/Max set by code and true for a
// user's drag, which arrives as touch events (DispatchTouchEvent with Down, Move, Up): the progress
// follows x across the bar's width (set it with Layout()).
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ProgressBar : View
    {
        int _max = 100;
        int _progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public bool Indeterminate { get; set; }

        public int Max
        {
            get => _max;
            set
            {
                if (value < 0)
                    value = 0;
                if (value == _max)
                    return;
                _max = value;
                if (_progress > value)
                    SetProgress(value, false);
            }
        }

        public int Progress
        {
            get => _progress;
            set => SetProgress(value, false);
        }

        private protected void SetProgress(int progress, bool fromUser)
        {
            if (Indeterminate)
                return;
            progress = Math.Clamp(progress, 0, _max);
            if (progress == _progress)
                return;
            _progress = progress;
            OnProgressRefresh(progress, fromUser);
        }

        private protected virtual void OnProgressRefresh(int progress, bool fromUser)
        {
        }
    }

    public class SeekBar : ProgressBar
    {
        IOnSeekBarChangeListener _listener;
        bool _tracking;

        public SeekBar(Context context) : base(context)
        {
            Focusable = true;
        }

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => _listener = l;

        private protected override void OnProgressRefresh(int progress, bool fromUser)
            => _listener?.OnProgressChanged(this, progress, fromUser);

        /// <summary>A user's drag: Down starts tracking, Down/Move/Up set the progress from x, Up
        /// stops tracking. A disabled bar ignores touches.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
                return false;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _tracking = true;
                    _listener?.OnStartTrackingTouch(this);
                    TrackTouch(e);
                    break;
                case MotionEventActions.Move:
                    if (_tracking)
                        TrackTouch(e);
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    if (_tracking)
                    {
                        if (e.Action == MotionEventActions.Up)
                            TrackTouch(e);
                        _tracking = false;
                        _listener?.OnStopTrackingTouch(this);
                    }
                    break;
            }
            return true;
        }

        void TrackTouch(MotionEvent e)
        {
            var scale = Width <= 0 ? 0f : Math.Clamp(e.GetX() / Width, 0f, 1f);
            SetProgress((int)Math.Round(scale * Max), true);
        }

        public interface IOnSeekBarChangeListener : Android.Runtime.IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
    }
}
