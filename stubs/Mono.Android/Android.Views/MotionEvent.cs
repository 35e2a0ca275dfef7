// Stand-in for the Android platform (Mono.Android): a touch event, as a user's finger makes it.
namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public enum MetaKeyStates
    {
        None = 0,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float _x;
        readonly float _y;

        MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions Action { get; }

        /// <param name="x">in the coordinates of the view the event is dispatched to</param>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState = MetaKeyStates.None)
            => new(action, x, y);

        public float GetX() => _x;

        public float GetY() => _y;

        internal MotionEvent OffsetCopy(float dx, float dy) => new(Action, _x + dx, _y + dy);
    }
}
