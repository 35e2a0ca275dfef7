using Android.OS;
using System;

namespace SolmeTix
{
/// <summary>
/// Runs scheduled actions on the main thread through the main looper's handler.
/// </summary>
public class TimerFactory : ITimerFactory
{
    readonly Handler _handler = new(Looper.MainLooper!);

    public void SheduleAction(Action action, int delayMs)
    {
        _handler.PostDelayed(action, delayMs);
    }
}
}
