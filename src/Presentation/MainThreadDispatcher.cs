/*
 * Runs actions on the Android main thread, at once when the caller is already on it, otherwise
 * posted to the main looper's queue to run later.
 */
using Android.OS;

namespace SolmeTix.Presentation
{
    public class MainThreadDispatcher : IMainThreadDispatcher
    {
        private readonly Handler _handler = new Handler(Looper.MainLooper);

        public bool IsMainThread => Looper.MainLooper.IsCurrentThread;

        public virtual void BeginInvoke(System.Action action)
        {
            if (IsMainThread)
            {
                // On the main thread the action completes before BeginInvoke returns.
                action();
            }
            else
            {
                _handler.Post(action);
            }
        }

    }



}
