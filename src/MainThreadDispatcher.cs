/*
 * Runs actions on the Android main thread: at once and synchronously when already there, otherwise
 * posted to a Handler on the main looper.
 */
using Android.OS;
using System;

namespace SolmeTix
{
public class MainThreadDispatcher : IMainThreadDispatcher
{
    public bool IsMainThread => Looper.MainLooper!.IsCurrentThread;

    readonly Handler _handler = new(Looper.MainLooper !);

    public virtual void BeginInvoke(Action action)
    {
        if(IsMainThread)
        {
            action();
        }
        else
        {
            _handler.Post(action);
        }
    }
}
}
